/*
 * Encrypts text to Base64 and back with an RSA key built from the embedded XML. The data is split
 * into blocks because RSA with PKCS#1 v1.5 padding handles at most one key-length block per call.
 * Each call creates and disposes its own provider.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace FlashLink.Util
{
    /// <summary>
    /// .dlk文件的RSA加解密，按块处理
    /// </summary>
    public static class RSAHelper
    {
        private const string KeyXml = "<RSAKeyValue><Modulus>xdrgl7iX8xJNW5hE5LKL0zV0ISf8M2WmcKCmrWIBHHozm1x42Ez763xkO/OGnxMqpw5tntLnlg/rRA33vI7VRpCqB3gpaag/XDu38JV4dJgiEVAgVbb3L2F9UuNCN66BBfqUu/1b9YUubrbROf75TFy0JgzKmnc+55O5h5RmNRc=</Modulus><Exponent>AQAB</Exponent><P>75D6AflFRAl+9aSGZrflbbMqUuRBYldrMIRA0hoPcMcZqMihZ1zJopuSIzhofYG3s+oOd6UjAJpzWcMtCYfq2Q==</P><Q>021ogytUCC//AsgBXL5nFPccWXeT6WHF853jjqz+T64TKkNW1hycqWk4BN398IqWupEu5aAkxSGeRLYu6cvJbw==</Q><DP>rUzyHlVlbwdziV1gQJRNauMN/fLS/cIBb5JsldB2VP4iqL+iSvSLhI8H02St6gTZkFQD7TdPr9MLGOchAGELWQ==</DP><DQ>mQg7+ZVHAZYb8ptpwQNgAWDLeEaBHQ/UA/1oVEEK4gmRfam4FMoo6sZp8bvsrkrhxrCHTVWYx8cJk5p6YmdKqQ==</DQ><InverseQ>xQOs6+txGzmGQOj/InCl79nKMKyx9KGhuftnUqICM+jDQmjibju54oGyANnhPfEPbkd2a049lJFmnMFFn9C7Eg==</InverseQ><D>GqkewHMITqG1uNTw25xPiRtX1avsqQRWhDCxpQVivvKch5/TTNo6zAWMACQVjNPpWG9ySAeFW0wz2IzFSCw7ArVwHp78lBMCW2vX+nzp+3rBFJYywVcyGFMuOTst232PLSjNngr6PXBncxwkgqOxu5nhI0GbhoQS7D/K8NYYhzE=</D></RSAKeyValue>";

        public static string RsaEncrypt(string content)
        {
            using (var rsa = CreateProvider())
            {
                var data = Encoding.UTF8.GetBytes(content);
                // KeySize/8 is the modulus length in bytes; 11 bytes of each block go to PKCS#1
                // v1.5 padding (fOAEP false). The last block may be shorter.
                var blockSize = rsa.KeySize / 8 - 11;
                var result = new List<byte>();
                for (int offset = 0; offset < data.Length; offset += blockSize)
                {
                    var block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    // Each encrypted block is KeySize/8 bytes whatever its input length, which
                    // RsaDecrypt relies on to cut the data back into blocks.
                    result.AddRange(rsa.Encrypt(block, false));
                }
                return Convert.ToBase64String(result.ToArray());
            }
        }

        public static string RsaDecrypt(string content)
        {
            using (var rsa = CreateProvider())
            {
                var data = Convert.FromBase64String(content);
                var blockSize = rsa.KeySize / 8;
                var result = new List<byte>();
                for (int offset = 0; offset < data.Length; offset += blockSize)
                {
                    var block = new byte[blockSize];
                    // Blocks are copied at full length, so data that is not a whole number of
                    // blocks makes Array.Copy throw on the last one.
                    Array.Copy(data, offset, block, 0, blockSize);
                    result.AddRange(rsa.Decrypt(block, false));
                }
                // Blocks are joined before UTF-8 decoding, so a character split across two
                // encrypted blocks comes back whole.
                return Encoding.UTF8.GetString(result.ToArray());
            }
        }

        private static RSACryptoServiceProvider CreateProvider()
        {
            // PersistKeyInCsp false keeps the imported key out of the machine's key container.
            var rsa = new RSACryptoServiceProvider { PersistKeyInCsp = false };
            rsa.FromXmlString(KeyXml);
            return rsa;
        }
    }
}

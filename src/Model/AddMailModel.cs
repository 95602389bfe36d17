/*
 * Holds one mail receiver entry: a Guid identifier, the receiver address and a Mark text.
 */
using System;

namespace FlashLink.Model
{
   public class AddMailModel
    {
        public Guid Guid{ get; set; }

        public string ReceiverMailAddress { get; set; }

        public string Mark { get; set; }
    }
}

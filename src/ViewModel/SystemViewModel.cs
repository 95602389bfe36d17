/*
 * Backs a settings screen covering email notifications, the download option, temperature unit
 * labels and per-channel adjustment. The mail settings are loaded into Setting once, in the
 * constructor; the receiver commands change that object in memory, and only SaveSetting writes it
 * back to disk. CommonSetting is different: it stays unset until LoadDownloadSetting runs, so the
 * host must call LoadDownloadSetting before TempUnitSaveCommand can save. Adding a receiver also
 * calls CloseAction, which the hosting window has to supply. Each outcome is reported to the user
 * with a MessageBox whose text comes from localized resource keys.
 */
using FlashLink.Model;
using FlashLink.Util;
using FlashLink.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace FlashLink.ViewModel
{
    public class SystemViewModel : CustomViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by every mail command. It is edited in place, so receiver changes show in the
        /// bound view right away but persist only when SaveSetting runs.
        /// </summary>
        public MailSettingModel Setting { get; set; }

        public EnumUnit TemperatureUnitSelected
        {
            get { return GetPropertyValue<EnumUnit>("TemperatureUnitSelected"); }
            set { SetPropertyValue(value, "TemperatureUnitSelected"); }
        }

        public Dictionary<EnumUnit, string> CurrentTemperatureUnit
        {
            get { return GetPropertyValue<Dictionary<EnumUnit, string>>("CurrentTemperatureUnit"); }
            set { SetPropertyValue(value, "CurrentTemperatureUnit"); }
        }


        public ObservableCollection<int> ChannelNumberList
        {
            get { return GetPropertyValue<ObservableCollection<int>>("ChannelNumberList"); }
            set { SetPropertyValue(value, "ChannelNumberList"); }
        }

        /// <summary>
        /// Passed as the channel argument to SaveAdjustmentData. The constructor starts it at 1.
        /// </summary>
        public int ChannelIndexSelected
        {
            get { return GetPropertyValue<int>("ChannelIndexSelected"); }
            set { SetPropertyValue(value, "ChannelIndexSelected"); }
        }

        public bool AutoDownload
        {
            get { return GetPropertyValue<bool>("AutoDownload"); }
            set { SetPropertyValue(value, "AutoDownload"); }
        }


        /// <summary>
        /// Entered as a decimal. SaveAdjustment scales it by ten and truncates it into a short
        /// before sending it to the device.
        /// </summary>
        public double AdjustNumber
        {
            get { return GetPropertyValue<double>("AdjustNumber"); }
            set { SetPropertyValue(value, "AdjustNumber"); }
        }
        /// <summary>
        /// Address and Mark keep their own backing fields and raise change notifications directly,
        /// unlike the properties above, which go through the base-class property store.
        /// </summary>
        private string address;
        /// <summary>
        /// Address
        /// </summary>
        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
                this.RaisePropertyChanged(() => this.Address);
            }
        }

        private string mark;
        /// <summary>
        /// Mark
        /// </summary>
        public string Mark
        {
            get
            {
                return this.mark;
            }
            set
            {
                this.mark = value;
                this.RaisePropertyChanged(() => this.Mark);
            }
        }

        public SystemViewModel()
        {
            this.RemoveEmailCommand = new RelayCommand(RemoveMail);
            this.AddEmailCommand = new RelayCommand(Add);

            this.TestSendCommand = new RelayCommand(TestSendMail);
            this.SaveCommand = new RelayCommand(SaveSetting);

            this.TempUnitSaveCommand = new RelayCommand(SaveTempUnit);
            this.AdjustmentSaveCommand = new RelayCommand(SaveAdjustment);
            this.ShowExportWindowCommand = new RelayCommand(ShowExportWindow);

            // Loaded once here. Later edits go to this instance until SaveSetting writes it back
            // to MailSettingPath.
            this.Setting = SettingHelper.GetSetting<MailSettingModel>(SettingHelper.MailSettingPath);
            this.ChannelIndexSelected = 1;
        }

        public ICommand RemoveEmailCommand { get; set; }

        public ICommand TestSendCommand { get; set; }

        public ICommand AddEmailCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand LoadCommand { get; set; }

        public ICommand TempUnitSaveCommand { get; set; }

        public ICommand AdjustmentSaveCommand { get; set; }

        public ICommand ShowExportWindowCommand { get; set; }

        public Action CloseAction { get; set; }

        public void RemoveMail()
        {
            // Guid.Empty means no receiver is selected in the list.
            if (Setting.ReceiverListSelectValue == Guid.Empty)
            {
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSelectMail"));
                return;
            }
            // Receivers are matched by the Guid assigned in Add, not by address, so two entries
            // with the same address can still be removed separately.
            var receiver = Setting.ReceiverList.FirstOrDefault(o => o.Guid == Setting.ReceiverListSelectValue);
            Setting.ReceiverList.Remove(receiver);
            MessageBox.Show(LanguageResourceHelper.GetMessage("MessageDeleteSuccess"));
            // Clearing the selection makes the user pick again before the next removal.
            Setting.ReceiverListSelectValue = Guid.Empty;
        }

        public void TestSendMail()
        {
            BaseSendMail(true);
        }

        public void SendMail()
        {
            BaseSendMail(false);
        }

        /// <summary>
        /// Works in two stages. The first stage builds the message and client from Setting, and any
        /// exception there is reported as an incorrect mail setting. The second stage sends, and
        /// only an SmtpException is caught there. For example, a non-numeric Port makes int.Parse
        /// throw, and a badly formed sender address makes MailAddress throw; both end in the
        /// settings message without a send attempt.
        /// </summary>
        private void BaseSendMail(bool isTest)
        {
            System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
            SmtpClient client = new SmtpClient();
            try
            {
                msg.SubjectEncoding = System.Text.Encoding.UTF8;
                msg.BodyEncoding = System.Text.Encoding.UTF8;
                msg.Priority = MailPriority.High;
                msg.From = new MailAddress(Setting.SendMail);
                msg.Priority = MailPriority.High;
                msg.Subject = Setting.Subject;
                // A test mail carries a fixed body and no attachments. A real send has no body and
                // carries only the attachments its flags enable.
                if (isTest)
                {
                    msg.Body = "测试";
                }
                else
                {
                    if (Setting.IsIncludeExcel)
                    {
                        Attachment attachment = new Attachment(SettingHelper.AttachmentExcel, "application/octet-stream");
                        msg.Attachments.Add(attachment);
                    }
                    if (Setting.IsIncludePDF)
                    {
                        Attachment attachment1 = new Attachment(SettingHelper.AttachmentPdf, "application/octet-stream");
                        msg.Attachments.Add(attachment1);
                    }
                }
                msg.IsBodyHtml = false;
                msg.Priority = MailPriority.High;
                // The sender address also serves as the SMTP user name.
                client.Credentials = new NetworkCredential(Setting.SendMail, Setting.Password);
                client.Port = int.Parse(Setting.Port);
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Host = Setting.SMTPAddress;
                if (Setting.SSL)
                {
                    client.EnableSsl = true;//经过ssl加密
                }
                // Every stored receiver goes on the To line of one message. ToList takes a
                // snapshot of the collection before iterating it.
                Setting.ReceiverList.ToList().ForEach(o =>
                {
                    msg.To.Add(o.ReceiverMailAddress);
                });

            }
            catch (Exception)
            {
                // Both objects are disposed here because the method returns before the finally
                // block of the send stage can run.
                msg.Dispose();
                client.Dispose();
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageMailSettingIncorrect"));
                return;
            }
            try
            {
                client.Send(msg);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSendSuccess"));
            }
            catch (SmtpException ex)
            {
                // The exception text is the message body, and the localized failure text is the
                // caption.
                MessageBox.Show(ex.Message, LanguageResourceHelper.GetMessage("MessageSendFailed"));
            }
            finally
            {
                //释放附件文件
                msg.Dispose();
                client.Dispose();
            }
        }

        /// <summary>
        /// Reads the Address and Mark fields bound to the add form. A fresh Guid gives the entry
        /// the identity that RemoveMail looks up.
        /// </summary>
        public void Add()
        {
            if (string.IsNullOrWhiteSpace(Address))
            {
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessagePleaseEnterEmail"));
                return;
            }
            AddMailModel newAdd = new AddMailModel();
            newAdd.ReceiverMailAddress = Address;
            newAdd.Mark = Mark;
            newAdd.Guid = Guid.NewGuid();
            Setting.ReceiverList.Add(newAdd);

            MessageBox.Show(LanguageResourceHelper.GetMessage("MessageAddSuccess"));
            // Closes the add form through the action set by its window. Address and Mark are not
            // cleared.
            CloseAction();
        }

        public void SaveSetting()
        {
            SettingHelper.SaveSetting<MailSettingModel>(Setting, SettingHelper.MailSettingPath);
            MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveSuccess"));
        }

        private CommonSetting CommonSetting { get; set; }

        /// <summary>
        /// Writes only the AutoDownload flag into the loaded CommonSetting and persists it. It
        /// relies on LoadDownloadSetting having run first.
        /// </summary>
        private void SaveTempUnit()
        {
            try
            {
                CommonSetting.AutoDownload = AutoDownload;
                SettingHelper.SaveSetting<CommonSetting>(CommonSetting, SettingHelper.CommonSettingPath);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveSuccess"));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveFailed"));
            }
        }

        private void SaveAdjustment()
        {
            try
            {
                // Checks the value's string form with the project's number validator before any
                // serial traffic happens.
                if (!AdjustNumber.ToString().IsValidNumber())
                {
                    MessageBox.Show(LanguageResourceHelper.GetMessage("MessageNumber_Valid_Failed"));
                    return;
                }
                // The cast to short truncates toward zero. For example, 1.25 becomes 12.5 and then
                // 12, and -0.37 becomes -3.7 and then -3.
                short adjustNumber = (short)(AdjustNumber * 10);
                // Uses the serial helper shared through MainWindow, so any port error lands in the
                // catch below and is logged.
                MainWindow.SerialPortHelperInstance.SaveAdjustmentData(ChannelIndexSelected, adjustNumber);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveSuccess"));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageBox.Show(LanguageResourceHelper.GetMessage("MessageSaveFailed"));
            }
        }


        /// <summary>
        /// Must run before SaveTempUnit, because it is the only place that fills CommonSetting. It
        /// also copies the stored flag into the bound property.
        /// </summary>
        public void LoadDownloadSetting()
        {
            CommonSetting = SettingHelper.GetSetting<CommonSetting>(SettingHelper.CommonSettingPath);
            this.AutoDownload = CommonSetting.AutoDownload;
        }

        private void ShowExportWindow()
        {
            DataUpdateWindow win = new DataUpdateWindow();
            // ShowDialog blocks here until the export window closes.
            win.ShowDialog();
        }

        /// <summary>
        /// Builds a new dictionary each time, so descriptions are read again in the current
        /// language and the property setter receives a new value instead of an edited one.
        /// </summary>
        public void UpdateLanguage()
        {
            CurrentTemperatureUnit = new Dictionary<EnumUnit, string>()
            {
                { EnumUnit.Celsius, EnumUnit.Celsius.GetDescription()},
                { EnumUnit.Fahrenheit, EnumUnit.Fahrenheit.GetDescription()},
            };
        }
    }
}

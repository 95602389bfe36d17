/*
 * Holds SMTP sending settings, a collection of receiver entries, a selected receiver id and the
 * Excel and PDF attachment choices. Every property pairs a private backing field with a setter
 * that assigns the field and then calls MVVM Light's RaisePropertyChanged with a lambda naming the
 * property, so bound views refresh. Setters raise the event even when the new value equals the old
 * one, and none of them validates its input.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace FlashLink.Model
{
    /// <summary>
    /// 邮件配置模型
    /// </summary>
    public class MailSettingModel : ViewModelBase
    {
        private string smtpAddress;
        /// <summary>
        /// 邮件服务地址。|Mail Server Address
        /// </summary>
        public string SMTPAddress
        {
            get
            {
                return smtpAddress;
            }

            set
            {
                smtpAddress = value;
                // The lambda form lets the compiler check the property name, so renaming the
                // property keeps the notification in step with it.
                RaisePropertyChanged(() => SMTPAddress);
            }
        }

        private string sendMail;
        /// <summary>
        /// 发件邮箱。|Sender Mailbox
        /// </summary>
        public string SendMail
        {
            get
            {
                return sendMail;
            }

            set
            {
                sendMail = value;
                RaisePropertyChanged(() => SendMail);
            }
        }

        private string password;
        /// <summary>
        /// 发件邮箱密码|Sender mailbox password
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        private string subject;
        /// <summary>
        /// 邮件主题。|Mail subject
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }

            set
            {
                subject = value;
                RaisePropertyChanged(() => Subject);
            }
        }

        /// <summary>
        /// Kept as a string; nothing here parses it or checks that it is a valid port number.
        /// </summary>
        private string port;
        /// <summary>
        /// 端口号。|Port number
        /// </summary>
        public string Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
                RaisePropertyChanged(() => Port);
            }
        }

        private bool ssl;
        /// <summary>
        /// SSL
        /// </summary>
        public bool SSL
        {
            get
            {
                return ssl;
            }

            set
            {
                ssl = value;
                RaisePropertyChanged(() => SSL);
            }
        }

        /// <summary>
        /// Starts as an empty collection, so it is not null unless null is assigned. Adding or
        /// removing entries raises the collection's own change events, not PropertyChanged on this
        /// model; only replacing the whole collection does that.
        /// </summary>
        private ObservableCollection<AddMailModel> receiverList = new ObservableCollection<AddMailModel>();
        /// <summary>
        /// 收件邮箱集合。|Inbox Collection.
        /// </summary>
        public ObservableCollection<AddMailModel> ReceiverList
        {
            get
            {
                return receiverList;
            }

            set
            {
                receiverList = value;
                RaisePropertyChanged(() => ReceiverList);
            }
        }

        /// <summary>
        /// Nothing here ties this Guid to an entry in ReceiverList, and replacing or editing the
        /// list does not reset it.
        /// </summary>
        private Guid receiverListSelectValue;
        /// <summary>
        /// 收件邮箱集合选中的值(点击确认按钮后赋值)。|Check the value of the inbox collection
        /// </summary>
        public Guid ReceiverListSelectValue
        {
            get
            {
                return receiverListSelectValue;
            }

            set
            {
                receiverListSelectValue = value;
                RaisePropertyChanged(() => ReceiverListSelectValue);
            }
        }

        /// <summary>
        /// The Excel and PDF flags are independent; both, either or neither may be set.
        /// </summary>
        private bool isIncludeExcel;
        /// <summary>
        /// 是否包含Excel附件|Includes Excel attachments
        /// </summary>
        public bool IsIncludeExcel
        {
            get
            {
                return isIncludeExcel;
            }

            set
            {
                isIncludeExcel = value;
                RaisePropertyChanged(() => IsIncludeExcel);
            }
        }


        private bool isIncludePDF;
        /// <summary>
        /// 是否包含PDF附件|Do you include PDF attachments
        /// </summary>
        public bool IsIncludePDF
        {
            get
            {
                return isIncludePDF;
            }

            set
            {
                isIncludePDF = value;
                RaisePropertyChanged(() => IsIncludePDF);
            }
        }
    }
}

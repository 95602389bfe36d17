/*
 * Keeps bindable property values in one dictionary keyed by property name. Derived view models
 * declare properties whose getters and setters call GetPropertyValue and SetPropertyValue, and the
 * compiler fills in the caller's member name. The constructor seeds the dictionary from any
 * DefaultValueAttribute on public properties, so those properties read that default before their
 * first set. A set raises a change notification only when the value differs. The unloaded command
 * runs Cleanup, which unregisters this instance from string messages on the default messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using FlashLink.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace FlashLink.ViewModel
{
    public class CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Values stored by property name; a property that has never been set and has no
        /// DefaultValueAttribute has no entry here.
        /// </summary>
        private readonly Dictionary<string, object> _properties;

        public ICommand UnLoadedCommand { get; set; }

        public CustomViewModel()
        {
            UnLoadedCommand = new RelayCommand(Cleanup);
            var properties = GetType().GetProperties();
            // Only properties carrying a DefaultValueAttribute add an entry, paired with the
            // attribute's value, so every other property starts with no entry.
            _properties = properties.SelectMany(p => p.GetCustomAttributes(typeof(DefaultValueAttribute), false).Cast<DefaultValueAttribute>(), (p, d) => new KeyValuePair<string, object>(p.Name, d.Value)).ToDictionary(x => x.Key, x => x.Value);
        }

        protected virtual TValue GetPropertyValue<TValue>([CallerMemberName] string propertyName = null)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            object value;

            // A missing key yields default(TValue), while a stored value of another type throws on
            // the cast, e.g. DefaultValue(5) on a double property.
            return _properties.TryGetValue(propertyName, out value) ? (TValue)value : default(TValue);
        }

        /// <summary>
        /// 获取属性值，如果为空字符串则弹窗提示
        /// </summary>
        protected virtual TValue GetNotNullPropertyValue<TValue>([CallerMemberName] string propertyName = null)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            object value;

            var result = _properties.TryGetValue(propertyName, out value) ? (TValue)value : default(TValue);
            // Only string results are checked, so null or empty text shows a message box while
            // other types never do, and the value is returned either way.
            if (result is string && string.IsNullOrEmpty((result as string)))
                MessageBox.Show("");
            return result;
        }

        protected virtual bool SetPropertyValue<TValue>(TValue value, [CallerMemberName] string propertyName = null)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            // Compares against the current value, including the default for a missing entry, so
            // setting 0 on a never-set int stores nothing and raises no notification.
            if (EqualityComparer<TValue>.Default.Equals(value, GetPropertyValue<TValue>(propertyName)))
                return false;

            _properties[propertyName] = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public override void Cleanup()
        {
            base.Cleanup();
            Messenger.Default.Unregister<string>(this);
        }
    }
}

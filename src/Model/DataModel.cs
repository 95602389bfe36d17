/*
 * One recorded reading: the time it was taken, up to eight channel values and a remark. The
 * channel values and the remark go through CustomViewModel's property store and setters, while
 * RecordDateTime is a plain auto-property outside that store.
 */
using FlashLink.ViewModel;
using System;

namespace FlashLink.Model
{
    public class DataModel : CustomViewModel
    {
        public DateTime RecordDateTime { get; set; }

        public double Chain1Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain2Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain3Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain4Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain5Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain6Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain7Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public double Chain8Value { get => GetPropertyValue<double>(); set => SetPropertyValue(value); }

        public String Remark { get => GetPropertyValue<string>(); set => SetPropertyValue(value); }       
    }
}

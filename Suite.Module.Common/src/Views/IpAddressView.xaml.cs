/*
 * Edits an IPv4 address as four numeric parts. Each part's change handler rebuilds
 * CompleteIpAddress from all four values joined by dots. The first three parts also move focus to
 * the next part once their value reaches three characters; for example, typing 192 in the first
 * part jumps to the second.
 */
using System;
using Telerik.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class IpAddressView
    {
        public IpAddressView()
        {
            InitializeComponent();
        }

        public void AddCompleteIpAddress(string completeIpAddress)
        {
            // Expects at least four dot-separated numeric parts and ignores any extra ones. Fewer
            // parts throw IndexOutOfRangeException, non-numeric text throws FormatException and a
            // null string throws NullReferenceException.
            var splitAddress = completeIpAddress.Split('.');
            IpPartA.Value = Convert.ToInt32(splitAddress[0]);
            IpPartB.Value = Convert.ToInt32(splitAddress[1]);
            IpPartC.Value = Convert.ToInt32(splitAddress[2]);
            IpPartD.Value = Convert.ToInt32(splitAddress[3]);
        }

        public string CompleteIpAddress { get; set; }

  
        private void IpPartAOnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (IpPartA.Value.ToString().Length == 3)
            {
                IpPartB.Focus();
            }

            // Rebuilt from all four parts rather than only the changed one; values 10, 0, 0 and 1
            // give 10.0.0.1.
            CompleteIpAddress = IpPartA.Value  + "." + IpPartB.Value  + "." + IpPartC.Value
                                + "." + IpPartD.Value;
        }

        private void IpPartBOnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (IpPartB.Value.ToString().Length == 3)
            {
                IpPartC.Focus();
            }

            CompleteIpAddress = IpPartA.Value + "." + IpPartB.Value + "." + IpPartC.Value
                                + "." + IpPartD.Value;
        }

        private void IpPartCOnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (IpPartC.Value.ToString().Length == 3)
            {
                IpPartD.Focus();
            }

            CompleteIpAddress = IpPartA.Value + "." + IpPartB.Value + "." + IpPartC.Value
                                + "." + IpPartD.Value;
        }

        private void IpPartDOnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            CompleteIpAddress = IpPartA.Value + "." + IpPartB.Value + "." + IpPartC.Value
                                + "." + IpPartD.Value;
        }
    }
}

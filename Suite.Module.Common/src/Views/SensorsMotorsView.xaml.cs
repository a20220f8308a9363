/*
 * Code-behind that loads the sensors and motors view and picks an initial motor tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.Common.Views
{
    public partial class SensorsMotorsView
    {
        public SensorsMotorsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Selects the first visible motor tab in the order Z, X, Y. The selected flag stops a
        /// later visible tab from overriding an earlier one. If none is visible, nothing is
        /// selected.
        /// </summary>
        private void UserControlInitialized(object sender, EventArgs e)
        {
            var selected = false;
            if (motorZ.Visibility == Visibility.Visible)
            {
                motorZ.IsSelected = true;
                selected = true;
            }
            
            if(motorX.Visibility == Visibility.Visible && !selected)
            {
                motorX.IsSelected = true;
                selected = true;
            }
            
            if(motorY.Visibility == Visibility.Visible && !selected)
            {
                motorY.IsSelected = true;
            }
            
        }
    }
}

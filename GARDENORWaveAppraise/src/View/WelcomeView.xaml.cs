/*
 * Shows the welcome page and opens its hyperlinks outside the application.
 */
using System;
using System.Windows.Controls;

using System.Windows;
using log4net;
using System.Windows.Navigation;
using System.Diagnostics;

namespace GARDENOR.WaveAppraise.View
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's address is handed to Process.Start so the system opens it.
            Process.Start(e.Uri.ToString());
        }
    }
}

using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Calculation.Designer;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Pipelined.Elements.Output;

namespace SandboxExample
{
    /// <summary>
    /// Hosts the framework's pipeline sandbox: a toolbox to drag elements and raw inputs from onto the designer
    /// canvas, the inputs' data, the sandbox's commands and the results.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly Sandbox sandbox = new Sandbox();

        [STAThread]
        public static void Main()
        {
            new Application().Run(new MainWindow());
        }

        public MainWindow()
        {
            InitializeComponent();

            var designer = sandbox.PipelineDesignerVM;
            var elements = Element.Elements.Where(element => element.VisibleOnDesigner).ToList();
            // Element.Elements leaves out generic types; these are the outputs the sandbox gives a bucket.
            elements.AddRange(new Element[] { new OutputElement<bool>(), new OutputElement<double>(), new OutputElement<string>(),
                new OutputElement<Curve>(), new OutputElement<DataPoint>(), new OutputElement<Waveform>() });
            toolbox.ItemsSource = elements.Select(element => (ToolboxItemVM)new ToolboxElementVM(element, designer))
                .Concat(elements.SelectMany(element => element.Inputs).Select(input => input.Type).Distinct()
                    .Select(type => new ToolboxInitialInputVM(type, designer)))
                .ToList();

            // Builds the (empty) calculation manager, so the commands have one before the first reset.
            sandbox.ResetInputVMsAndBuckets();
            DataContext = sandbox;
        }

        /// <summary>
        /// The toolbox item itself is the drag data; DesignerCanvas takes it by its type and places it where dropped.
        /// </summary>
        private void ToolboxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop((DependencyObject)sender, ((FrameworkElement)sender).DataContext, DragDropEffects.Copy);
            }
        }

        private void ResetInputVMsAndBuckets_Click(object sender, RoutedEventArgs e)
        {
            sandbox.ResetInputVMsAndBuckets();
        }
    }
}

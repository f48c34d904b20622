using System;
using System.Windows;
using System.Windows.Media;

namespace GARDENOR.Framework.Calculation.Designer
{
    /// <summary>
    /// A raw input of the pipeline: a value of one type that the caller supplies under
    /// OutputBinding. It has an output node and no inputs.
    /// </summary>
    public class InitialInputVM : ElementBaseVM
    {
        private string outputBinding;
        private Type outputType;
        private Func<Point> dropTargetPositionRelativeToElementFunc;

        public InitialInputVM(Type outputType, Guid guid, Point position, PipelineDesignerVM pipelineDesignerVM)
            : base(position, pipelineDesignerVM)
        {
            this.outputType = outputType;
            this.Guid = guid;
        }

        /// <summary>
        /// Identifies the input across redesigns, so the data loaded for it is kept.
        /// </summary>
        public Guid Guid { get; private set; }

        public override bool AcceptsInputs
        {
            get { return false; }
        }

        public override bool AcceptsOutputs
        {
            get { return true; }
        }

        public override string ElementName
        {
            get { return "Input (" + outputType.Name + ")"; }
        }

        /// <summary>
        /// Setting a name makes it valid and unique, and the inputs bound to the old name follow.
        /// </summary>
        public override string OutputBinding
        {
            get { return outputBinding; }
            set
            {
                string previousOutputBinding = outputBinding;
                outputBinding = PipelineDesignerVM.GenerateValidElementName(value, this);
                PipelineDesignerVM.RenameInputBindings(previousOutputBinding, outputBinding);
                OnPropertyChanged(nameof(OutputBinding));
            }
        }

        public override Type OutputType
        {
            get { return outputType; }
        }

        public Color OutputTypeColor
        {
            get { return ElementVM.GetTypeCorrespondingColor(outputType); }
        }

        public override Point OutputDropTargetLocation
        {
            get
            {
                Point point = dropTargetPositionRelativeToElementFunc != null ? dropTargetPositionRelativeToElementFunc() : new Point(0, 0);
                return new Point(Position.X + point.X, Position.Y + point.Y);
            }
        }

        public void SetDropTargetPositionRelativeToElementFunc(Func<Point> dropTargetPositionRelativeToElementFunc)
        {
            this.dropTargetPositionRelativeToElementFunc = dropTargetPositionRelativeToElementFunc;
        }
    }
}

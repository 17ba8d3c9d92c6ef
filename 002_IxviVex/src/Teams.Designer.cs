// The designer half of the partial class Teams (missing): its constructor calls InitializeComponent; Teams has no controls.
namespace IxviVex
{
    public partial class Teams
    {
        private void InitializeComponent() { }
    }
}

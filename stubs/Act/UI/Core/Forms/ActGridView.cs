// Stand-in for the Act! SDK: the grid of a list view (plug-ins only name the type).
using System.Windows.Forms;

namespace Act.UI.Core.Forms
{
    public partial class ActGridView : DataGridView { }
}

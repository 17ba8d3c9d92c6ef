// AlertControls.ISelectable: the interface of the alert panels of 003's settings form (ctlAlert, ctlAlert_FieldTrigger,
// ctlAlert_AnniversaryTrigger), through which the form and the panels read each panel's state and alert; no file held it.
namespace AlertControls
{
    public interface ISelectable
    {
        bool isSelected { get; set; }
        bool Edited { get; set; }
        bool Valid { get; set; }
        IxviVex.SMS.Alert_Settings AlertSettings { get; }
        void Unselect_Control();
    }
}

// IxviVex.Hooks.LocalACTHook: the window hook that Hooks.Events installs (the original, a Win32 CBT hook library, is
// missing and there are no Win32 hooks under Mono). Written from its callers: while installed, a WinForms timer
// watches this program's open forms and raises WindowCreated, WindowActivated, WindowSetFocus and WindowDestroyed.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxviVex.Hooks
{
    public class LocalACTHook
    {
        public delegate void CbtEventHandler(object sender, ACTEventArgs e);

        public event CbtEventHandler WindowCreated;
        public event CbtEventHandler WindowDestroyed;
        public event CbtEventHandler WindowActivated;
        public event CbtEventHandler WindowSetFocus;

        private readonly Timer timer = new Timer { Interval = 200 };
        private Dictionary<IntPtr, ACTEventArgs> known = new Dictionary<IntPtr, ACTEventArgs>();
        private IntPtr active = IntPtr.Zero, focused = IntPtr.Zero;

        public LocalACTHook() { timer.Tick += (s, e) => Poll(); }

        public void Install()
        {
            known.Clear();
            active = focused = IntPtr.Zero;
            timer.Start();
        }

        public void Uninstall() { timer.Stop(); }

        /// <summary>Compares the open forms with the last look and raises an event for each change.</summary>
        public void Poll()
        {
            var now = new Dictionary<IntPtr, ACTEventArgs>();
            foreach (Form form in Application.OpenForms)
                if (form.IsHandleCreated && !form.IsDisposed)
                    now[form.Handle] = Args(form, form.Handle);
            foreach (var pair in now)
                if (!known.ContainsKey(pair.Key)) Raise(WindowCreated, pair.Value);
            foreach (var pair in known)
                if (!now.ContainsKey(pair.Key)) Raise(WindowDestroyed, pair.Value);
            known = now;

            Form current = Form.ActiveForm;
            IntPtr activeNow = current != null && current.IsHandleCreated ? current.Handle : IntPtr.Zero;
            if (activeNow != IntPtr.Zero && activeNow != active) Raise(WindowActivated, Args(current, activeNow));
            active = activeNow;

            Control control = current == null ? null : current.ActiveControl;
            IntPtr focusNow = control != null && control.IsHandleCreated ? control.Handle : IntPtr.Zero;
            if (focusNow != IntPtr.Zero && focusNow != focused) Raise(WindowSetFocus, Args(control, focusNow));
            focused = focusNow;
        }

        private static ACTEventArgs Args(Control control, IntPtr handle)
        {
            Form form = control as Form;
            return new ACTEventArgs { Handle = handle, ClassName = control.GetType().FullName, Title = control.Text, IsDialogWindow = form != null && form.Modal };
        }

        private void Raise(CbtEventHandler handler, ACTEventArgs e)
        {
            if (handler != null) handler(this, e);
        }
    }
}

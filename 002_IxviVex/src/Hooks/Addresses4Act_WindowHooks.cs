/*
 * Watches window activations in the Act host through the Events hooks and, when one of four
 * address, employer or job-history forms is activated, attaches a closing handler that sets the
 * static Addresses4act.duplicating_record flag. Addhandlers calls Removehandlers first, so
 * repeated calls leave one subscription per event. The activation handler detaches all four hooks
 * while it runs and re-attaches them at its end. Because every exception inside the handler is
 * swallowed, that re-attach is reached even when inspecting the window throws.
 */
using Act.Framework;
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;



using System.Runtime.CompilerServices;

namespace IxviVex.Hooks
{
    class Addresses4Act_WindowHooks
    {
        public const int WM_LBUTTONDOWN = 0x201;
        public const int BN_CLICKED = 245;
       
        /// <summary>
        /// P/Invoke declaration of user32 SendMessage; CharSet.Auto selects the Unicode entry point
        /// on current Windows.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern int SendMessage(System.IntPtr hWnd, int wMsg, System.IntPtr wParam, IntPtr lParam);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Addhandlers()
        
        {
            // Removing a delegate that was never added does nothing. For a static method, a fresh
            // delegate instance matches an existing subscription, so calling Addhandlers
            // repeatedly never stacks handlers.
            Removehandlers();
            Events.ACTWindowCreated += new LocalACTHook.CbtEventHandler(ACTWindowCreated);
            Events.ACTWindowDestroyed += new LocalACTHook.CbtEventHandler(ACTWindowDestroyed);
            Events.ACTWindowSetFocus += new LocalACTHook.CbtEventHandler(ACTWindowSetFocus);
            Events.ACTWindowActivatedEvent += new LocalACTHook.CbtEventHandler(ACTWindowActivated);
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Removehandlers()
        
        {
            // Remove the event handler.
            Events.ACTWindowCreated -= new LocalACTHook.CbtEventHandler(ACTWindowCreated);
            Events.ACTWindowDestroyed -= new LocalACTHook.CbtEventHandler(ACTWindowDestroyed);
            Events.ACTWindowSetFocus -= new LocalACTHook.CbtEventHandler(ACTWindowSetFocus);
            Events.ACTWindowActivatedEvent -= new LocalACTHook.CbtEventHandler(ACTWindowActivated);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]internal static void ACTWindowActivated(object sender, ACTEventArgs e)
        {
            // Detaching here keeps activation events raised while this handler runs from
            // re-entering it; the Addhandlers call at the end restores them.
            Removehandlers();
            try
            {
                // FromHandle returns null when the handle is not a Windows Forms control of this
                // process, such as a native window, so those windows are ignored.
                System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle(e.Handle);
                if (control != null)
                {

                    // Substring throws when the control's string is shorter than 21 characters;
                    // the outer catch swallows that, and the control is skipped.
                    if (control.ToString().Substring(0, 21) != "Act.Shared.UI.Panels")
                    {
                        if (control is Form)
                        {
                            Form frm = (Form)control;

                            try
                            {
                                // GetType().ToString() gives the full type name including its
                                // namespace, which is the form the case labels below are written
                                // in.
                                string s = control.GetType().ToString();

                                if (s != "Base.Obj.Panels.DockableWindowFrm")
                                {

                                    switch (s)
                                    {
                                        case "Base.Obj.Panels.AddressFrm":
                                        case "Base.Obj.Panels.AlternateAddressFrm":
                                        case "Base.Obj.Panels.EmployerFrm":
                                        case "Base.Obj.Panels.JobHistoryFrm":

                                            // FormClosing is raised before the close happens, so
                                            // the flag is set as soon as the form starts closing,
                                            // even if the close is later cancelled.
                                            frm.FormClosing += new FormClosingEventHandler(Frm_FormClosing_Duplicate);
                                            // Leaving the switch here still reaches the Addhandlers
                                            // call at the end of this method.
                                            break;

                                    }
                                }
                            }
                            catch { }
                            finally { if (!((Form)control).IsDisposed) { try { } catch { } } }
                        }
                    }
                    control = null;
                }
            }
            catch
            {

            }



            Addhandlers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]private static void Frm_FormClosing_Duplicate(object sender, FormClosingEventArgs e)
        {
            // Static flag shared with Addresses4act; this class sets it but never clears it.
            Addresses4act.duplicating_record = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]private static void frm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ((Form)sender).FormClosing -= new FormClosingEventHandler(frm_FormClosing);
            // The line above removes this handler by matching the static method, so it runs once
            // per form; the hooks are then restored.
            Addhandlers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]internal static void ACTWindowCreated(object sender, ACTEventArgs e)
        {  try
            {

            }
            catch
            { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]internal static void ACTWindowDestroyed(object sender, ACTEventArgs e)
        {try
            {

            }
            catch
            { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]internal static void ACTWindowSetFocus(object sender, ACTEventArgs e)
        {
            try
            {
            }
            catch
            { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]private static void ActPlugin_Click(object sender, EventArgs e)
        {    try
            {
                
            }
            catch (Exception ex)
            {
                // Shows the exception message, with the exception's full type name as the dialog
                // caption.
                System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Addresses4Act_WindowHooks()
        
        {
        }
    }
}

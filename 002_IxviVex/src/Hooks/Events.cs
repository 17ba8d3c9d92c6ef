/*
 * A plugin for the host application that installs a window hook and rebroadcasts its create,
 * destroy, activate and set-focus notifications to the rest of the program. OnLoad keeps the host
 * object, subscribes to its logon, logoff and closing events, and calls AddHandlers to install the
 * hook and attach the forwarding handlers. Each forwarding handler first calls a public static
 * delegate field and then raises the matching static event, so listeners can use either one. The
 * static iHandle field is shared between the activated and destroyed handlers to suppress repeated
 * activations of the same window.
 */
using IxviVex.Hooks;
using Act.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;


namespace IxviVex.Hooks
{
    public class Events : Act.UI.IPlugin
    {
        /// <summary>
        /// Each constructed instance is recorded here as a weak reference, under a lock on the
        /// list, so recording never keeps an instance alive.
        /// </summary>
        private static List<WeakReference> __ENCList = new List<WeakReference>();
        internal static ActApplication ACTAPP;
        /// <summary>
        /// A single shared hook for all instances; AddHandlers and RemoveHandlers install and
        /// uninstall it.
        /// </summary>
        internal static LocalACTHook ACTHooks = new LocalACTHook();
        /// <summary>
        /// These delegate fields are invoked before the events of the same name, and only when
        /// non-null.
        /// </summary>
        public static LocalACTHook.CbtEventHandler ACTWindowActivatedEvent;
        public static LocalACTHook.CbtEventHandler ACTWindowCreatedEvent;
        public static LocalACTHook.CbtEventHandler ACTWindowDestroyedEvent;
        public static LocalACTHook.CbtEventHandler ACTWindowSetFocusEvent;
        public static event LocalACTHook.CbtEventHandler ACTWindowActivated;
        public static event LocalACTHook.CbtEventHandler ACTWindowCreated;
        public static event LocalACTHook.CbtEventHandler ACTWindowDestroyed;
        public static event LocalACTHook.CbtEventHandler ACTWindowSetFocus;
        internal static AssemblyInfo AssemblyInfo = new AssemblyInfo();

        /// <summary>
        /// Handle of the window last reported as activated; IntPtr.Zero means none is remembered.
        /// </summary>
        internal static IntPtr iHandle = IntPtr.Zero;

        public Events()
            : base()
        {
            lock (__ENCList)
                __ENCList.Add(new WeakReference(this));
        }

        private void ACTAPP_AfterLogon(object Sender, EventArgs e) { try { }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } }
        internal void ACTAPP_BeforeLogoff(object Sender, EventArgs e) { try { RemoveHandlers(); }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } }
        internal static void ACTAPP_UIClosing(object Sender, EventArgs e) { try { ACTHooks.Uninstall(); }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } }
        /// <summary>
        /// Forwards an activation only when it is for a different window than the last one. For
        /// example, if window A is activated twice, only the first call is forwarded. A later
        /// activation of window B is forwarded and replaces the stored handle.
        /// </summary>
        internal void ACTWindowActivatedToolKit(object sender, ACTEventArgs e)
        {
            bool handledChanged;
            LocalACTHook.CbtEventHandler eventHandlerLocal;
            if (iHandle != e.Handle)
            {
                eventHandlerLocal = ACTWindowActivatedEvent;
                handledChanged = eventHandlerLocal != null;
                if (handledChanged)
                {
                    eventHandlerLocal(RuntimeHelpers.GetObjectValue(sender), e);
                }
                ACTWindowActivated?.Invoke(sender, e);
                // Stored after both listeners have run, so a throwing listener leaves the old
                // handle in place; this method has no catch.
                iHandle = e.Handle;
            }
        }
        /// <summary>
        /// Exceptions from either listener are caught and discarded without any message.
        /// </summary>
        internal void ACTWindowCreatedToolKit(object sender, ACTEventArgs e) { try { LocalACTHook.CbtEventHandler eventHandlerLocal = ACTWindowCreatedEvent; bool handledChanged = eventHandlerLocal != null; if (handledChanged) { eventHandlerLocal(RuntimeHelpers.GetObjectValue(sender), e); } ACTWindowCreated?.Invoke(sender, e); }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception exception3 = ex;
                ProjectData.ClearProjectError();
            } }
        /// <summary>
        /// Clears the remembered handle when that window goes away, so a later window that receives
        /// the same handle value is reported on its first activation.
        /// </summary>
        internal void ACTWindowDestroyedToolKit(object sender, ACTEventArgs e) { try { LocalACTHook.CbtEventHandler eventHandlerLocal = ACTWindowDestroyedEvent; bool handledChanged = eventHandlerLocal != null; if (handledChanged) { eventHandlerLocal(RuntimeHelpers.GetObjectValue(sender), e); } ACTWindowDestroyed?.Invoke(sender, e); if (iHandle == e.Handle) { iHandle = IntPtr.Zero; } }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } }
        internal static void ACTWindowSetFocusToolKit(object sender, ACTEventArgs e) { try { LocalACTHook.CbtEventHandler eventHandlerLocal = ACTWindowSetFocusEvent; bool handledChanged = eventHandlerLocal != null; if (handledChanged) { eventHandlerLocal(RuntimeHelpers.GetObjectValue(sender), e); } ACTWindowSetFocus?.Invoke(sender, e); }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            } }

        internal void AddHandlers()
        {
            // Clearing first means calling AddHandlers again does not attach each handler twice.
            RemoveHandlers();
            ACTHooks.Install();
            ACTHooks.WindowCreated += new LocalACTHook.CbtEventHandler(ACTWindowCreatedToolKit);
            ACTHooks.WindowDestroyed += new LocalACTHook.CbtEventHandler(ACTWindowDestroyedToolKit);
            ACTHooks.WindowActivated += new LocalACTHook.CbtEventHandler(ACTWindowActivatedToolKit);
            ACTHooks.WindowSetFocus += new LocalACTHook.CbtEventHandler(ACTWindowSetFocusToolKit);
        }
        public void OnLoad(ActApplication App)
        {
            try
            {
                ACTAPP = App;
                ACTAPP.AfterLogon += new EventHandler(ACTAPP_AfterLogon);
                ACTAPP.BeforeLogoff += new EventHandler(ACTAPP_BeforeLogoff);
                ACTAPP.UIClosing += new EventHandler(ACTAPP_UIClosing);
                // Runs after the host event subscriptions, so a failure while installing the hook
                // leaves those subscriptions in place and shows its message.
                AddHandlers();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Only drops the host reference; the hook stays installed and the host event subscriptions
        /// stay attached.
        /// </summary>
        public void OnUnLoad()
        {
            try
            {
                ACTAPP = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Each removal creates a new delegate for the same instance and method, which is equal to
        /// the one added, so the earlier subscription is removed.
        /// </summary>
        internal void RemoveHandlers()
        {
            ACTHooks.Uninstall();
            ACTHooks.WindowCreated -= new LocalACTHook.CbtEventHandler(ACTWindowCreatedToolKit);
            ACTHooks.WindowDestroyed -= new LocalACTHook.CbtEventHandler(ACTWindowDestroyedToolKit);
            ACTHooks.WindowActivated -= new LocalACTHook.CbtEventHandler(ACTWindowActivatedToolKit);
            ACTHooks.WindowSetFocus -= new LocalACTHook.CbtEventHandler(ACTWindowSetFocusToolKit);
        }
    }
}

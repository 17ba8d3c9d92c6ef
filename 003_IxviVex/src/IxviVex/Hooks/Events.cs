/*
 * Plugs into the host application through OnLoad, which stores the application, subscribes to its
 * logon, logoff and closing events, and attaches handlers to a shared hook object. The hook's
 * created, destroyed, activated and focus callbacks are forwarded to subscribers of both a public
 * delegate field and a public event of the same kind. All state is static, so every instance
 * shares one hook, one application reference and one record of the active window handle.
 * InstallHooks and UninstallHandlers work as a pair: installing first removes any earlier setup,
 * and logoff or UI closing takes the hook down.
 */
using Act.UI;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace IxviVex.Hooks
{
    public class Events : IPlugin
    {
        private static List<WeakReference> m_listEventReference;

        internal static ActApplication UiApplication;

        internal static LocalACTHook CbtHook;

        /// <summary>
        /// Each window event can be subscribed either by assigning one of these public delegate
        /// fields or through the matching event below; the forwarding methods combine both before
        /// invoking.
        /// </summary>
        public static LocalACTHook.CbtEventHandler ACTWindowActivatedEvent;

        public static LocalACTHook.CbtEventHandler ACTWindowCreatedEvent;

        public static LocalACTHook.CbtEventHandler ACTWindowDestroyedEvent;

        public static LocalACTHook.CbtEventHandler ACTWindowSetFocusEvent;

        internal static AssemblyInfo HookAssemblyDetails;

        /// <summary>
        /// Handle of the window last reported as activated; IntPtr.Zero means none is tracked.
        /// OnWindowActivated and OnWindowDestroyed read and write it.
        /// </summary>
        internal static IntPtr ActiveWindowHandle;

        public static event LocalACTHook.CbtEventHandler ACTWindowActivated;

        public static event LocalACTHook.CbtEventHandler ACTWindowCreated;

        public static event LocalACTHook.CbtEventHandler ACTWindowDestroyed;

        public static event LocalACTHook.CbtEventHandler ACTWindowSetFocus;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void App_AfterLogon(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnBeforeLogoff(object sender, EventArgs e)
        {
            try
            {
                UninstallHandlers();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than rethrown, so the logoff continues.
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnUiClosing(object sender, EventArgs e)
        {
            try
            {
                // Only the hook itself is removed here; the handler subscriptions on CbtHook stay
                // attached.
                CbtHook.Uninstall();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnWindowActivated(object sender, ACTEventArgs e)
        {
            // Repeated activations of one window collapse into one: if handle 0x1234 is activated
            // twice in a row, subscribers hear only the first. There is no try block here, so
            // subscriber exceptions reach the hook's caller.
            if (ActiveWindowHandle != e.Handle)
            {
                // Adding delegates where one side is null yields the other, and two nulls yield
                // null, which the check below catches.
                LocalACTHook.CbtEventHandler activatedHandler = ACTWindowActivatedEvent + ACTWindowActivated;
                if (activatedHandler != null)
                {
                    activatedHandler(RuntimeHelpers.GetObjectValue(sender), e);
                }
                // The handle is recorded after notifying, so during the call subscribers still see
                // the previous value in ActiveWindowHandle.
                ActiveWindowHandle = e.Handle;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnWindowCreated(object sender, ACTEventArgs e)
        {
            try
            {
                LocalACTHook.CbtEventHandler createdHandler = ACTWindowCreatedEvent + ACTWindowCreated;
                if (createdHandler != null)
                {
                    createdHandler(RuntimeHelpers.GetObjectValue(sender), e);
                }
            }
            catch (Exception ex)
            {
                // Subscriber exceptions on creation are swallowed silently through the Visual
                // Basic runtime error state instead of being shown.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnWindowDestroyed(object sender, ACTEventArgs e)
        {
            try
            {
                LocalACTHook.CbtEventHandler destroyedHandler = ACTWindowDestroyedEvent + ACTWindowDestroyed;
                if (destroyedHandler != null)
                {
                    destroyedHandler(RuntimeHelpers.GetObjectValue(sender), e);
                }
                // Forgetting a destroyed active window means a later window that reuses the same
                // handle is announced when activated instead of being suppressed.
                if (ActiveWindowHandle == e.Handle)
                {
                    ActiveWindowHandle = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnWindowSetFocus(object sender, ACTEventArgs e)
        {
            try
            {
                LocalACTHook.CbtEventHandler setFocusHandler = ACTWindowSetFocusEvent + ACTWindowSetFocus;
                if (setFocusHandler != null)
                {
                    setFocusHandler(RuntimeHelpers.GetObjectValue(sender), e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InstallHooks()
        {
            // Removing first means a second call does not attach the four handlers twice, since
            // removing a delegate built from the same target and method removes the earlier one.
            UninstallHandlers();
            CbtHook.Install();
            CbtHook.WindowCreated += new LocalACTHook.CbtEventHandler(this.OnWindowCreated);
            CbtHook.WindowDestroyed += new LocalACTHook.CbtEventHandler(this.OnWindowDestroyed);
            CbtHook.WindowActivated += new LocalACTHook.CbtEventHandler(this.OnWindowActivated);
            // OnWindowSetFocus is static, so this subscription carries no instance, unlike the
            // three above.
            CbtHook.WindowSetFocus += new LocalACTHook.CbtEventHandler(OnWindowSetFocus);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLoad(ActApplication App)
        {
            try
            {
                // If any step here throws, the remaining subscriptions and InstallHooks are
                // skipped and only a message box reports it.
                Events.UiApplication = App;
                Events.UiApplication.AfterLogon += new EventHandler(this.App_AfterLogon);
                Events.UiApplication.BeforeLogoff += new EventHandler(this.OnBeforeLogoff);
                Events.UiApplication.UIClosing += new EventHandler(OnUiClosing);
                InstallHooks();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUnLoad()
        {
            try
            {
                // Unloading only drops the stored application; the hook and its subscriptions are
                // left as they are.
                Events.UiApplication = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UninstallHandlers()
        {
            // Uninstall runs before the handlers are detached; InstallHooks relies on this method
            // to clear an earlier setup.
            CbtHook.Uninstall();
            CbtHook.WindowCreated -= new LocalACTHook.CbtEventHandler(this.OnWindowCreated);
            CbtHook.WindowDestroyed -= new LocalACTHook.CbtEventHandler(this.OnWindowDestroyed);
            CbtHook.WindowActivated -= new LocalACTHook.CbtEventHandler(this.OnWindowActivated);
            CbtHook.WindowSetFocus -= new LocalACTHook.CbtEventHandler(OnWindowSetFocus);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Events()
        {
            // Runs once before the first use of Events, giving every instance the same hook object
            // and starting with no active window.
            m_listEventReference = new List<WeakReference>();
            CbtHook = new LocalACTHook();
            HookAssemblyDetails = new AssemblyInfo();
            ActiveWindowHandle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Window details handed to each forwarded event; Handle is what OnWindowActivated and
    /// OnWindowDestroyed compare with ActiveWindowHandle.
    /// </summary>
    public class ACTEventArgs : EventArgs
    {
        public string ClassName;

        public IntPtr Handle;

        public bool IsDialogWindow;

        public string Title;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ACTEventArgs()
        {
        }
    }
}

/*
 * Adds a Word merge button to certain contact-card windows through window-activation hooks. When a
 * window is activated, OnWindowActivated unhooks everything and inspects the form's runtime type
 * name. For a quote card it puts a split button with a template menu on the navigator panel. For
 * the Europe card it clones a child panel as a button. It then returns with the hooks still
 * detached and lets the form's FormClosing restore them, so the static targetEntity is not
 * replaced by other windows while that card is open. The click handlers read targetEntity and
 * actContext to run Merge2Word.
 */
using IxviVex;
using Hooks = IxviVex.Hooks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ActMenuExtensions
{
    internal class ActWindowMenuInjector
    {
		
        // Declaration
        public static ActClass2 actContext;
        /// <summary>
        /// Entity of the card whose button was injected last; each click handler skips the merge
        /// when it is null.
        /// </summary>
        public static Act.Framework.CustomEntities.CustomSubEntity targetEntity;
        public const int WindowMessageCodeA = 513;
        public const int WindowMessageCodeB = 245;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AttachHooks()
        {
            // Removing the handlers first means repeated calls leave exactly one subscription
            // each, so the double AttachHooks in OnWindowActivated's error path does not register
            // twice.
            DetachHooks();
            Hooks.Events.ACTWindowCreated += OnWindowCreated;
            Hooks.Events.ACTWindowDestroyed += OnWindowDestroyed;
            Hooks.Events.ACTWindowActivatedEvent = (Hooks.LocalACTHook.CbtEventHandler)Delegate.Combine(Hooks.Events.ACTWindowActivatedEvent, new Hooks.LocalACTHook.CbtEventHandler(OnWindowActivated));
            Hooks.Events.ACTWindowSetFocus += OnWindowSetFocus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DetachHooks()
        {
            Hooks.Events.ACTWindowCreated -= OnWindowCreated;
            Hooks.Events.ACTWindowDestroyed -= OnWindowDestroyed;
            // Removal works with a fresh delegate instance because delegates to the same static
            // method compare equal.
            Hooks.Events.ACTWindowActivatedEvent = (Hooks.LocalACTHook.CbtEventHandler)Delegate.Remove(Hooks.Events.ACTWindowActivatedEvent, new Hooks.LocalACTHook.CbtEventHandler(OnWindowActivated));
            Hooks.Events.ACTWindowSetFocus -= OnWindowSetFocus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnWindowActivated(object c, Hooks.ACTEventArgs e)
        {
            // Hooks stay detached while this window is handled; every path that does not inject a
            // button ends at the AttachHooks below.
            DetachHooks();
            try
            {
                object w = Control.FromHandle(e.Handle);

                if (w != null)
                {
					// A window whose ToString is shorter than 21 characters makes Substring throw;
					// the outer catch swallows it and hooks are reattached.
					if (w.ToString().Substring(0, 21) != "IxviVex.Quotes4Act.")
					{
						if (w is Form)
						{
							Form wnd = (Form)w;
							try
							{
								string s = w.GetType().ToString();
								if (s != "IxviVex.ActForm_Standard")
								{
                                    if (s == "IxviVex.ActForm_ClientCard")
                                    {
									    targetEntity = (IxviVex.ActClass_Reflection.getProperty(wnd, "Client") as Act.Framework.CustomEntities.CustomSubEntity);
									    // Only cards whose entity is named CUSTOMER_QUOTE get the
									    // button; other client cards fall through and the hooks
									    // are reattached.
									    if (targetEntity != null && targetEntity.EntityName == "CUSTOMER_QUOTE")
									    {
										    Panel panel = IxviVex.ActClass_Reflection.getBaseProperty(wnd, "NavigatorPanel") as Panel;
										    Button button = IxviVex.ActClass_Reflection.getBaseProperty(wnd, "messageButton") as Button;
										    Button button2 = IxviVex.ActClass_Reflection.getProperty(wnd, "recordInfoButton") as Button;
										    wyDay.Controls.SplitButton splitButton = new wyDay.Controls.SplitButton();
										    // The split button copies the message button's size
										    // and sits 10 pixels right of the record info button
										    // at the same height; a missing control gives a null
										    // dereference caught below.
										    splitButton.Size = button.Size;
										    splitButton.Text = "Word";
                                            panel.Controls.Add(splitButton);
										    splitButton.Location = new Point(button2.Location.X + button2.Width + 10, button2.Location.Y);
										    splitButton.Click += OnWordButtonClick;
										    splitButton.ShowSplit = true;
										    splitButton.SplitMenu = BuildTemplateMenu();
										    wnd.FormClosing += OnFormClosing;
										    // Returning here skips AttachHooks, which runs again
										    // only when OnFormClosing fires for this form.
										    return;
									    }
                                    }
                                    else if (s == "IxviVex.ActForm_ClientCard_Europe")
                                    {
								        // Unlike the quote branch, the entity is not checked here,
								        // so it may be null; the click handler guards against
								        // that.
								        targetEntity = (IxviVex.ActClass_Reflection.getProperty(wnd, "cursor") as Act.Framework.CustomEntities.CustomSubEntity);

                                        global::System.Collections.IEnumerator enumerator = ((global::System.Collections.ICollection)wnd.Controls).GetEnumerator();
                                        try
                                        {
									        while (enumerator.MoveNext())
									        {
										        Control control = (Control)enumerator.Current;
										        // Only direct children of the form are searched, and
										        // the loop stops at the first match, so at most one
										        // button is added.
										        if (control.Name == "panel20")
										        {
											        // The clone is built with the parameterless
											        // constructor of the found panel's runtime type and
											        // placed 30 pixels to its right.
											        object pp = IxviVex.ActClass_Reflection.invokeConstructor(control.GetType(), new Type[0], new object[0]);
											        ((Control)pp).Height = control.Height;
											        ((Control)pp).Width = control.Width;
											        ((Control)pp).Location = new Point(control.Location.X + control.Width + 30, control.Location.Y);
											        ((Control)pp).Text = "Word";
											        ((Control)pp).Click += OnEuropeWordButtonClick;
											        wnd.Controls.Add((Control)pp);
											        break;
										        }
									        }
								        }
                                        finally
                                        {
                                            IDisposable disposable = enumerator as IDisposable;
                                            if (disposable != null)
                                            {
                                                disposable.Dispose();
                                            }
                                        }
								        wnd.FormClosing += OnFormClosing;
                                        return;
                                    }
								}
                            }
							catch (Exception)
							{
								// Hooks are reattached here and again at the end of the method;
								// the DetachHooks call inside AttachHooks keeps this from doubling
								// the subscriptions.
								AttachHooks();
							}
						}
					}
				}
            }
            catch
            {
            }
            AttachHooks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnEuropeWordButtonClick(object c, EventArgs e)
        {
			if (targetEntity != null)
			{
				try
                {
					IxviVex.Merge2Word merge2Word = new IxviVex.Merge2Word(actContext,false,false, null, false);
					// Passing null settings merges without a template configuration, unlike
					// OnTemplateMenuItemClick.
					merge2Word.MergeDocuments(null, targetEntity);
				}
				catch (Exception ex)
				{
					// Failures are reported with message and stack trace instead of propagating
					// into the UI event loop.
					MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
        }
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnWordButtonClick(object c, EventArgs e)
        {
			if (targetEntity != null)
			{
				try
				{
					IxviVex.Merge2Word merge2Word = new IxviVex.Merge2Word(actContext,false,false, null, false);
					merge2Word.MergeDocuments(null, targetEntity);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnFormClosing(object c, FormClosingEventArgs e)
        {
            ((Form)c).FormClosing -= OnFormClosing;
            // Restores hook handling that OnWindowActivated left off while the injected card was
            // open.
            AttachHooks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnWindowCreated(object c, Hooks.ACTEventArgs e)
        {
            try
            {

            }
			catch
			{
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnWindowDestroyed(object c, Hooks.ACTEventArgs e)
        {
            try
            {

            }
			catch
			{
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OnWindowSetFocus(object c, Hooks.ACTEventArgs e)
        {
            try
            {

            }
			catch
			{
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string GetTemplateDirectory()
        {
			// Plain concatenation, so templatepath must end with a separator: for example "X\"
			// becomes "X\CustomMerge\".
			string templateDir = actContext.templatepath + "CustomMerge\\";
			if (!System.IO.Directory.Exists(templateDir))
			{
				// The folder is created on first use, so BuildTemplateMenu normally gets an empty
				// menu instead of null.
				System.IO.Directory.CreateDirectory(templateDir);
			}
            return templateDir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ContextMenu BuildTemplateMenu()
        {
			string dirSettingsDocx = GetTemplateDirectory();
            if (System.IO.Directory.Exists(dirSettingsDocx))
            {
                return CreateTemplateMenu(dirSettingsDocx);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ContextMenu CreateTemplateMenu(string dir)
        {
            ContextMenu contextMenu = new ContextMenu();
            DirectoryInfo directory = new DirectoryInfo(dir);
            // Only .xml files directly in the folder become entries; an empty folder yields a menu
            // with no items.
            IEnumerable<FileInfo> enumerable = directory.EnumerateFiles("*.xml", SearchOption.TopDirectoryOnly);
            using (IEnumerator<FileInfo> enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FileInfo current = enumerator.Current;
                    // For example, "Quote.xml" shows as "Quote" and keeps its full path in Tag for
                    // the click handler.
                    MenuItem val = new MenuItem
                    {
                        Text = Path.GetFileNameWithoutExtension(current.FullName),
                        Tag = current.FullName
                    };
                    MenuItem pp = val;
                    pp.Click += OnTemplateMenuItemClick;
                    contextMenu.MenuItems.Add(pp);
                }
            }

            return contextMenu;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnTemplateMenuItemClick(object c, EventArgs e)
        {
            // The file is checked again at click time because it may have been removed after the
            // menu was built.
            if (!string.IsNullOrWhiteSpace((c as MenuItem).Tag as string) && File.Exists((c as MenuItem).Tag as string))
            {
                if (targetEntity != null)
                {
                    try
                    {
						string file = (c as MenuItem).Tag as string;
						// The selected XML is read as settings and passed to the merge, which is
						// the difference from the plain Word button.
						IxviVex.Quotes4Act_Settings r = IxviVex.Quotes4Act_Settings.readXmlConfiguration(actContext, file);

						IxviVex.Merge2Word merge2Word = new IxviVex.Merge2Word(actContext,false,false, null, false);
						merge2Word.MergeDocuments(r, targetEntity);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
            }
        }
    }
}

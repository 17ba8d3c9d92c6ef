/*
 * Adds and removes an "SMS" dropdown button on the host application's DotNetBar toolbar. Both
 * methods reach that toolbar the same way: they read the application instance's dock site by
 * member name through ActClass_Reflection and take its first control as the Bar. BuildActMenu
 * attaches caller-supplied click handlers to the top button and to its Setup, Report and Process
 * sub-items, then appends the button to the bar. RemoveMatchingItems later deletes top-level
 * button items whose caption equals sMenuSMS, so the two methods stay paired only while that
 * shared caption is what the built button shows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Act.Framework;
using Act.UI;


using System.Drawing;

using DevComponents.DotNetBar;

using IxviVex;

namespace ActMenus
{
    internal class ActMenuFactory
    {
        /// <summary>
        /// Serves both as the built button's caption and as the text RemoveMatchingItems searches
        /// for, so changing it changes both.
        /// </summary>
        private static string sMenuSMS = "SMS";

        #region - Public Static Methods -
        /// <summary>
        /// Each handler is bound to one button's click: the first to the top "SMS" button, the rest
        /// to Setup, Process and Report. Calling this twice appends a second button, since nothing
        /// here checks for an existing one.
        /// </summary>
        public static void BuildActMenu(EventHandler SendSMSRobot_Event, EventHandler SendSMSSetup_Event, EventHandler SendSMSProcess_Event, EventHandler SendSMSReconcile_Event)
        {
            //Setup Variables
            System.Windows.Forms.TableLayoutPanel TLPContent = ActClass_Reflection.getMember(Act.UI.ActApplication.Instance, "HTlpContent") as System.Windows.Forms.TableLayoutPanel;
            DevComponents.DotNetBar.DockSite DibBarBaseParent = ActClass_Reflection.getMember(Act.UI.ActApplication.Instance, "m_DibBarBase") as DevComponents.DotNetBar.DockSite;
            // The explicit cast throws if the dock site's first control is not a Bar, and a null
            // dock site throws on the Controls access.
            Bar DibBar = (Bar)DibBarBaseParent.Controls[0] as Bar;

            string StrTranslated_SMSRobot = sMenuSMS;

            //SMSRobot_Btn - Setup
            ButtonItem btnSMSRobot = new ButtonItem("btnSMSRobot", StrTranslated_SMSRobot);
            btnSMSRobot.Click += SendSMSRobot_Event;
            btnSMSRobot.Image = (System.Drawing.Image)IxviVex.Properties.Resources.PrinoLio__Logo32;
            btnSMSRobot.GlobalItem = true;
            btnSMSRobot.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            btnSMSRobot.Text = sMenuSMS;
            btnSMSRobot.Tooltip = "Send SMS messages";
            // ImageBackgroundStyle is assigned by name through the reflection helper rather than
            // by a direct property set.
            ActClass_Reflection.setMember(btnSMSRobot, "ImageBackgroundStyle", DevComponents.DotNetBar.eButtonStyle.ImageAndText);

            //SMSRobot_Btn_Setup - Setup
            ButtonItem btnSMSRobotSetup = new ButtonItem("btnSMSRobotSetup", "Setup");

            ActClass_Reflection.setMember(btnSMSRobotSetup, "ImageBackgroundStyle", DevComponents.DotNetBar.eButtonStyle.ImageAndText);
            btnSMSRobotSetup.Click += SendSMSSetup_Event;
            btnSMSRobotSetup.Image = (System.Drawing.Image)IxviVex.Properties.Resources.notes_edit;
            btnSMSRobotSetup.GlobalItem = true;
            btnSMSRobotSetup.Text = "Setup";
            btnSMSRobotSetup.Tooltip = "";
            // Sub-items show in the order they are added: Setup, then Report, then Process.
            btnSMSRobot.SubItems.Add(btnSMSRobotSetup);

            //SMSRobot_Btn_Reconcile - Setup
            ButtonItem btnSMSRobotReconcile = new ButtonItem("btnSMSRobotReconcile", "Report");
            btnSMSRobotReconcile.Tooltip = "Reconcile credits and delivery.";
            btnSMSRobotReconcile.Click += SendSMSReconcile_Event;
            btnSMSRobotReconcile.GlobalItem = true;
            btnSMSRobotReconcile.Text = "Report";
            ActClass_Reflection.setMember(btnSMSRobotReconcile, "ImageBackgroundStyle", DevComponents.DotNetBar.eButtonStyle.ImageAndText);

            //SMSRobot_Btn_Reconcile - Add Sub Item Options (Report)
            btnSMSRobot.SubItems.Add(btnSMSRobotReconcile);

            //SMSRobot_Btn_Process - Setup
            ButtonItem btnSMSRobotProcess = new ButtonItem("btnSMSRobotProcess", "Process");
            btnSMSRobotProcess.Tooltip = "";
            btnSMSRobotProcess.Click += SendSMSProcess_Event;
            btnSMSRobotProcess.Image = (System.Drawing.Image)IxviVex.Properties.Resources.process;
            btnSMSRobotProcess.GlobalItem = true;
            btnSMSRobotProcess.Text = "Process";
            ActClass_Reflection.setMember(btnSMSRobotProcess, "ImageBackgroundStyle", DevComponents.DotNetBar.eButtonStyle.ImageAndText);

            //SMSRobot_Btn - Add Sub Item Options (Process) and place on the bar
            btnSMSRobot.SubItems.Add(btnSMSRobotProcess);
            // The button goes onto the bar only after all three sub-items are attached to it.
            DibBar.Items.Add(btnSMSRobot);
        }

        public static void RemoveMatchingItems()
        {
            //Setup Variables
            System.Windows.Forms.TableLayoutPanel TLPContent = ActClass_Reflection.getMember(Act.UI.ActApplication.Instance, "HTlpContent") as System.Windows.Forms.TableLayoutPanel;
            DevComponents.DotNetBar.DockSite DibBarBaseParent = ActClass_Reflection.getMember(Act.UI.ActApplication.Instance, "m_DibBarBase") as DevComponents.DotNetBar.DockSite;
            Bar DibBar = DibBarBaseParent.Controls[0] as Bar;

            //Find the menu buttons
            List<int> matchingIndexes = new List<int>();
            // Indexes are collected in ascending order, which the offset in the removal loop
            // relies on.
            for (int index = 0; index < DibBar.Items.Count; index++)
            {
                ButtonItem item = DibBar.Items[index] as ButtonItem;
                // Matching is by display text only, so any button item captioned "SMS" is removed.
                if (item != null && item.Text == sMenuSMS)
                {
                    matchingIndexes.Add(index);
                }
            }

            //Remove them, shifting for the items already removed
            if (matchingIndexes.Count > 0)
            {
                // Each removal shifts later items down by one, so the offset drops by one per
                // removal. For matches at 1 and 3, RemoveAt(1) runs first, then RemoveAt(3 - 1) =
                // RemoveAt(2), which is the item originally at 3.
                int offset = 0;
                foreach (int matchingIndex in matchingIndexes)
                {
                    DibBar.Items.RemoveAt(matchingIndex + offset);
                    offset--;
                }
            }
        }
        #endregion

    }
}

/*
 * Applies localized text from the Constants.LangStrings dictionary to labels, buttons, input
 * hints, spinner prompts and alert dialogs, and sets a button's enabled state together with a
 * matching colour. The view setters change nothing when the key is absent, while the alert and
 * message helpers fall back to showing the key text itself. The class holds no state, and callers
 * create a new instance for each use.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using SYDALIXShared.Services;
using System;
using System.Collections.Generic;

namespace SYDALIX
{
    public class UIStyles
    {
        public void  EnableButton(Button button)
        {
            // Enabled state and colour are set together; DisableButton uses the pale #FFB9AF
            // counterpart.
            button.Enabled = true;
            button.SetBackgroundColor(Android.Graphics.Color.Red);
        }

        public void DisableButton(Button button)
        {
            button.Enabled = false;
            button.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FFB9AF"));
            
        }

        public void AddLangStringsToLabel(string keyToAdd, TextView label, bool isMandatory=false, string eventname="")
        {
            // Unlike the alert helpers, this does not check LangStrings for null, so the
            // dictionary must be loaded before any of the view setters are called.
            if (Constants.LangStrings.ContainsKey(keyToAdd))
            {
                string labelText = Constants.LangStrings.GetValueOrDefault(keyToAdd);
                // Texts containing LOCATION or DATE in any case get a space and eventname
                // appended. "Event Date" with eventname "Party" becomes "Event Date Party", and
                // with the default empty eventname it becomes "Event Date " with a trailing space.
                if (labelText.ToUpper().Contains("LOCATION"))
                {
                    label.Text = labelText + " " + eventname;
                }
                else if (labelText.ToUpper().Contains("DATE"))
                {
                    label.Text = labelText + " " + eventname;
                }
                else
                {
                    label.Text = labelText;
                }
            }
        }

        public void AddLangStringsToButton(string keyToAdd, Button button)
        {
            if (Constants.LangStrings.ContainsKey(keyToAdd))
            {
                string btn = Constants.LangStrings.GetValueOrDefault(keyToAdd);
                button.Text = btn;
            }
        }
        public void AddLangStringsToText(string keyToAdd, EditText textField)
        {
            if (Constants.LangStrings.ContainsKey(keyToAdd))
            {
                string textLabel = Constants.LangStrings.GetValueOrDefault(keyToAdd);
                textField.Hint = textLabel;
            }
        }
        public void AddLangStringsToSpinner(string keyToAdd, Spinner textField)
        {
            if (Constants.LangStrings.ContainsKey(keyToAdd))
            {
                string textLabel = Constants.LangStrings.GetValueOrDefault(keyToAdd);
                textField.Prompt = textLabel; 
            }
        }

        public void AddLangStringsToAlert(string tileToAdd, string msgToAdd, string btnTextToAdd, AlertDialog alertView)
        {
            try
            {
                // Title, message and button are each resolved on their own, so a dialog can mix
                // translated parts with raw keys when only some keys exist.
                if (Constants.LangStrings != null && Constants.LangStrings.Count > 0  && Constants.LangStrings.ContainsKey(tileToAdd))
                {
                    string alertTitle = Constants.LangStrings.GetValueOrDefault(tileToAdd);
                    alertView.SetTitle(alertTitle);
                }
                else
                {
                    alertView.SetTitle(tileToAdd);
                }
                if (Constants.LangStrings != null && Constants.LangStrings.Count > 0 && Constants.LangStrings.ContainsKey(msgToAdd))
                {
                    string alertMessage = Constants.LangStrings.GetValueOrDefault(msgToAdd);
                    alertView.SetMessage(alertMessage);
                }
                else
                {
                    alertView.SetMessage(msgToAdd);
                }
                if (Constants.LangStrings != null && Constants.LangStrings.Count > 0 && Constants.LangStrings.ContainsKey(btnTextToAdd))
                {
                    string alertBtnText = Constants.LangStrings.GetValueOrDefault(btnTextToAdd);
                    // The button is added with handllerNotingButton, which only looks up the
                    // button, so a click does nothing beyond the dialog's default dismissal.
                    alertView.SetButton(alertBtnText, handllerNotingButton);
                }
                else
                {
                    alertView.SetButton(btnTextToAdd, handllerNotingButton);
                }
                // Shows the dialog as the final step, so callers need not call Show.
                alertView.Show();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// dummy method used to set alert button text
        /// </summary>
        private void handllerNotingButton(object sender, DialogClickEventArgs e)
        {
            Android.App.AlertDialog alert = sender as AlertDialog;
            Button i = alert.GetButton(e.Which);
        }

        public string AddLangStringsMessage(string tileToAdd)
        {
            // Starts from the key, so an unknown key, an empty dictionary or a null dictionary
            // returns the key unchanged. For example, a missing
            // "Mobile:UserSessionTimeout:Message" comes back as that same string.
            string alertMessage = tileToAdd;
            try
            {
                if (Constants.LangStrings != null && Constants.LangStrings.Count > 0 && Constants.LangStrings.ContainsKey(tileToAdd))
                {
                    alertMessage = Constants.LangStrings.GetValueOrDefault(tileToAdd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return alertMessage;
        }

        public string AddLangStringsMessageTimeout(string tileToAdd)
        {
            // Same lookup and fallback as AddLangStringsMessage; BaseActivity uses it for the
            // timeout alert's title and OK button.
            string alertMessage = tileToAdd;
            try
            {
                if (Constants.LangStrings != null && Constants.LangStrings.Count > 0 && Constants.LangStrings.ContainsKey(tileToAdd))
                {
                    alertMessage = Constants.LangStrings.GetValueOrDefault(tileToAdd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return alertMessage;
        }
    }
}

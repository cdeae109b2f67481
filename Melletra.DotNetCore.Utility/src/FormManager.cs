/*
 * Saves and restores a WinForms form's size and position through the SettingsFile singleton, keyed
 * by form.Name. The stored list order is width, height, X, Y. The only instance is reached through
 * GetInstance. Failures are swallowed, so a form with no saved or readable settings keeps its
 * designer size and position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Melletra.DotNetCore.Utility
{
    public class FormManager
    {
        private static readonly FormManager Instance = new FormManager();

        public static FormManager GetInstance()
        {
            return Instance;
        }

        private FormManager()
        {
        }

        /// <summary>
        /// Returns an empty list when the form is null or when reading fails.
        /// </summary>
        public List<string> GetSettingsForForm(Form form)
        {
            List<string> settings = new List<string>(4);
            try
            {
                if (form != null)
                {
                    // The key is form.Name, so two forms with the same Name share one entry.
                    settings = SettingsFile.GetInstance().GetSettings(form.Name);
                }
            }
            catch (Exception ex)
            {
                settings.Clear();
            }
            return settings;
        }

        public void ApplySettingsToForm(Form form)
        {
            if (form != null)
            {
                try
                {
                    List<string> settings = GetSettingsForForm(form);
                    // Size needs at least two values. Position is restored only when four are
                    // present.
                    if (settings != null && settings.Count >= 2)
                    {
                        int width = ToInt32(settings[0]);
                        int height = ToInt32(settings[1]);
                        // ToInt32 returns -1 for bad text, so this check also rejects unparsable
                        // values, as well as zero sizes.
                        if (width > 0 && height > 0)
                        {
                            form.Size = new Size(width, height);
                        }
                        if (settings.Count >= 4)
                        {
                            int top = ToInt32(settings[2]);
                            int left = ToInt32(settings[3]);
                            // A saved coordinate of zero or below is ignored. For example, a form
                            // saved at X = 0 opens at its default position.
                            if (top > 0 && left > 0)
                            {
                                form.Location = new Point(top, left);
                                // When the restored bounds are not fully inside the working area
                                // of the form's screen, the form is centred on the primary screen
                                // instead. For example, a 400 by 300 form on a 1920 by 1040 work
                                // area goes to (760, 370).
                                if (!Screen.GetWorkingArea(form).Contains(form.Bounds))
                                {
                                    form.StartPosition = FormStartPosition.CenterScreen;
                                    form.Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - form.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - form.Height) / 2);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// With includeLocation false only width and height are written. Because the save replaces
        /// the whole entry, any earlier position is dropped.
        /// </summary>
        public void SaveSettingsFromForm(Form form, bool includeLocation = true)
        {
            if (form != null)
            {
                try
                {
                    List<string> settings = new List<string>(4);
                    settings.Add(form.Size.Width.ToString());
                    settings.Add(form.Size.Height.ToString());
                    if (includeLocation)
                    {
                        settings.Add(form.Location.X.ToString());
                        settings.Add(form.Location.Y.ToString());
                    }
                    SettingsFile.GetInstance().SaveSettings(form.Name, settings);
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Returns -1 for null, empty or non-numeric text, and also when the number overflows int.
        /// </summary>
        public int ToInt32(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
    }
}

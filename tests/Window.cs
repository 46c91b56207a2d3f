/*
 * Form1 is started with forced OS and language fields, its private controls are reached by field
 * name through reflection, and clicks are raised on them directly. Dialogs that those clicks open
 * are closed from a UI-thread timer that keeps ticking inside their modal loops, so a test never
 * blocks waiting for input.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsDynamicRegistryTweaker;

/// <summary>
/// Starts Form1 as Program does and works its controls as a user would.
/// </summary>
static class Window
{
    public static Form1 Start(int os, bool german = false)
    {
        Form1 form = new Form1();
        // The fields are set before Show so the form already uses the forced OS and language while
        // it is shown.
        form.overrideOSID = os;
        form.langParEn = !german;
        form.langParDeu = german;
        form.Show();
        Application.DoEvents();
        return form;
    }

    public static T Get<T>(Form1 form, string name)
    {
        // A wrong name makes GetField return null, which then throws NullReferenceException, and a
        // wrong T throws InvalidCastException.
        return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    public static void Click(object item)
    {
        if (item is ToolStripItem) ((ToolStripItem)item).PerformClick();
        else typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
        Application.DoEvents();
    }

    /// <summary>
    /// Answers every dialog that opens during the action: message boxes with the result,
    /// file dialogs with the file name (or Cancel when it is null). Returns the texts of the message boxes.
    /// </summary>
    public static string Answer(Action action, DialogResult result = DialogResult.Yes, string fileName = null)
    {
        string seen = "";
        // A Windows Forms timer ticks on the UI thread, so it runs inside a modal dialog's message
        // loop while action is still blocked.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // ToList takes a snapshot because closing dialogs changes OpenForms.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (dialog is Form1 || !dialog.Visible) continue;
                Control[] all = Flatten(dialog);
                // An editable combo box is taken to be the file name field of a file dialog.
                ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name != null)
                {
                    if (fileName == null) { dialog.DialogResult = DialogResult.Cancel; continue; }
                    name.Text = fileName;
                    all.OfType<Button>().First(b => b.Text.Contains("Save") || b.Text.Contains("Open")).PerformClick();
                }
                else
                {
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    seen += (text != null ? text.GetValue(dialog) : "") + " " + dialog.Text + "\n";
                    // Setting DialogResult closes the modal dialog with the given result.
                    dialog.DialogResult = result;
                }
            }
        };
        timer.Start();
        try { action(); Application.DoEvents(); }
        finally { timer.Stop(); }
        return seen;
    }

    static Control[] Flatten(Control control)
    {
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Flatten(c))).ToArray();
    }
}

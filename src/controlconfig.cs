using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace cctv7
{
    /// <summary>
    /// Saves and restores the layout of a form: one line per named child control with its name,
    /// location and size.
    /// </summary>
    public static class controlconfig
    {
        public static void SaveControlConfig(Control form, string file)
        {
            StringBuilder sb = new StringBuilder();
            AppendControls(form, sb);
            File.WriteAllText(file, sb.ToString());
        }

        private static void AppendControls(Control parent, StringBuilder sb)
        {
            foreach (Control control in parent.Controls)
            {
                // Unnamed controls are not written, but their named children still are.
                if (control.Name != "")
                    sb.AppendLine($"{control.Name},{control.Left},{control.Top},{control.Width},{control.Height}");
                AppendControls(control, sb);
            }
        }

        public static void LoadControlConfig(Control form, string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                // Each line must hold a name and four integers. A short line or a field that is
                // not a number throws, and the load stops part way.
                string[] values = line.Split(',');
                // The search covers all descendants. Names that are not found are skipped.
                Control control = form.Controls.Find(values[0], true).FirstOrDefault();
                if (control != null)
                    control.SetBounds(int.Parse(values[1]), int.Parse(values[2]), int.Parse(values[3]), int.Parse(values[4]));
            }
        }
    }
}

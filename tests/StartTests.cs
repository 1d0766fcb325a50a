using System.Windows.Forms;
using Xunit;

namespace cctv7.Tests
{
    public class StartTests
    {
        [Fact]
        public void Form1ButtonOpensForm2AndShowForm1BringsItBack()
        {
            Ui.Clean();
            var (form1, form2) = Ui.Start();
            // Form1 hides while Form2 is open.
            Assert.False(Ui.Run(() => form1.Visible));
            Assert.True(Ui.Run(() => form2.Visible));
            // Form2 fills comboBox1 with the device names as it opens.
            Assert.Equal(new object[] { "cam1_moving", "cam2_still" }, Ui.Run(() => { var items = Ui.Get<ComboBox>(form2, "comboBox1").Items; var a = new object[items.Count]; items.CopyTo(a, 0); return a; }));
            Ui.Run(() => form1.ShowForm1());
            Assert.True(Ui.Run(() => form1.Visible));
            Ui.Stop(form1, form2);
        }
    }
}

using MelneVik;
using Xunit;
using YouBook;

namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void MainWindowShowsTree()
        {
            TestEnv.Reset();
            TestEnv.AddBook("m1", "甲书", "玄幻", 5, true);
            TestEnv.AddBook("m2", "乙书", "都市", 3, true);
            MainFrm main = null;
            Ui.Do(() => { main = new MainFrm(); main.Show(); });
            Ui.WaitFor(() => main.typeBooksUC.typeName != "");
            Assert.Equal("玄幻.奇幻", Ui.Get(() => main.typeBooksUC.typeName));
            Ui.Do(() => main.ExitProgram());
        }
    }
}

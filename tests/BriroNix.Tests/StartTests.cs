using System.IO;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly AppFixture app;
        public StartTests(AppFixture app) { this.app = app; }

        [Fact]
        public void StartShowsTheContinueOrNewPromptForTheLastJob()
        {
            Assert.True(app.bPromptAtStart);
            Assert.Equal("frm_Main", app.Ui(() => Application.OpenForms["frm_Main"].Name));
            Assert.NotEmpty(Common.language);
        }
    }
}

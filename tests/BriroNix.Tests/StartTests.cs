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
            // The timer (autosave, update offers) starts once a job is open, not at the prompt.
            Assert.False(app.bTimerAtStart);
            Assert.NotEmpty(Common.language);
        }
    }
}

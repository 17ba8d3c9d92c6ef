// The rules the merge jobs rest on: the settings files, the Word HTML clean-up of e-mail bodies.
using System.IO;
using Xunit;

namespace IxviVex.Tests
{
    public class RuleTests
    {
        [Fact]
        public void PlainTextPreferencesKeepTheWholeHistoryTypeAndTheirDefaults()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "# comment\nHistoryType=Document Attached\nTaxRate=12.5\nFilenameTemplate_Contact=Q {Contact.Contact}\nQuote for you\n");
            var settings = new Quotes4Act_Settings(file);
            File.Delete(file);

            Assert.Equal("Document Attached", settings.HistoryType);
            Assert.Equal(12.5m, settings.TaxRate);
            Assert.Equal("Q {Contact.Contact}", settings.FilenameTemplate_Contact);
            Assert.Equal("Quote for you", settings.EmailSubject);
            Assert.True(settings.MergeToPDF);
        }

        [Fact]
        public void MissingPreferencesFileGivesTheDefaults()
        {
            var settings = new Quotes4Act_Settings(Path.Combine(Path.GetTempPath(), "no-such-preferences"));
            Assert.Null(settings.HistoryType);
            Assert.Equal(10m, settings.TaxRate);
            Assert.Equal("Todo", settings.ActivityType);
        }

        [Fact]
        public void WordHtmlIsStrippedOfItsOwnMarkupForTheMailBody()
        {
            string html = "<html><head><meta charset=utf-8><xml>x</xml><style>p {}</style></head><body><p class=MsoNormal>Hello<o:p></o:p></p><!--[if gte mso 9]>y<![endif]--></body></html>";
            string body = Merge2Word.FilterWordDocHTML(html);
            Assert.Equal("<html><head></head><body><p class=MsoNormal>Hello</p></body></html>", body);
        }
    }
}

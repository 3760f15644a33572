/*
 * Sends one mail to two recipients, then reads the SMTP test server's maildir to check that each
 * recipient got a message of its own.
 */
using System;
using System.IO;
using System.Linq;
using velroNix;
using Xunit;

public class MailServiceTests
{
    [Fact]
    public void SendMailDeliversOneMessageToEachRecipient()
    {
        // A fresh Guid in the subject keeps messages left in the maildir by earlier runs out of
        // the expected count of two.
        string subject = "Zkouska " + Guid.NewGuid();
        int mailId;
        BaseService.Status status = new MailService().SendMail("info@example.cz", new[] { "a@example.cz", "b@example.cz" }, subject, "Dobry den", out mailId);
        Assert.Equal(BaseService.StatusCode.OK, status.Code);

        // the SMTP server that ./run test starts keeps each message in this maildir
        string[] messages = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("MAILDIR"), "new"))
            .Select(File.ReadAllText).Where(m => m.Contains("Subject: " + subject)).ToArray();
        Assert.Equal(2, messages.Length);
        Assert.Contains(messages, m => m.Contains("To: <a@example.cz>"));
        Assert.Contains(messages, m => m.Contains("To: <b@example.cz>"));
    }
}

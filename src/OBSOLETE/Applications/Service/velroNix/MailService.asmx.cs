using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Configuration;

namespace velroNix
{
[WebService(Namespace="http://schema.bank.example/MailService")]
[WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
[System.ComponentModel.ToolboxItem(false)]
public class MailService : BaseService
{
    private Logger mLog;

    [WebMethod]
    [return: System.Xml.Serialization.XmlElementAttribute("Status")]
    [SoapDocumentMethodAttribute("http://schema.bank.example/MailService/SendMail", RequestNamespace="http://schema.bank.example/MailService", ResponseNamespace="http://schema.bank.example/MailService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public BaseService.Status SendMail(string Sender, 
        [XmlElement("Recipient")] string[] Recipient, 
        string Subject, 
        string Body, 
        out System.Int32 MailId)
    {
        Log.Write(">> SendMail(string Sender, string Recipient, string Subject, string Body, out int MailId) / Sender{" + Sender + "} / Recipient{" + Recipient + "} / Subject{" + Subject + "} / Body{" + Body + "}");
        return DoSendEmail(Sender, Recipient, Subject, Body, out MailId);
    }

    private BaseService.Status DoSendEmail(string Sender, string[] Recipient, string Subject, string Body, out Int32 MailId)
    {
	    MailId = -1;

	    try
	    {
		    foreach(string s in Recipient)
		    {
			    System.Web.Mail.SmtpMail.SmtpServer = GetSmtpServer();

			    System.Web.Mail.MailMessage Mail = new System.Web.Mail.MailMessage();
			    Mail.From = Sender;
			    Mail.To = s;
			    Mail.Subject = Subject;
                Mail.Body = Body;
			    System.Web.Mail.SmtpMail.Send(Mail);
		    }

		    return GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    return GetStatus(StatusCode.FATAL, E.Message);
	    }
    }

    public static string GetSmtpServer()
    {
	    object o = ConfigurationManager.AppSettings["SmtpServer"];
	    if(o != null)
		    return o.ToString();
	    return string.Empty;
    }

    protected bool mLogging
    {
        get { return ConfigurationManager.AppSettings["Logging"] == "1"; }
    }

    protected string mLogFilePath
    {
	    get { return ConfigurationManager.AppSettings["LogFilePath"]; }
    }

    protected Logger Log
    {
	    get
	    {
            if(mLog == null)
                mLog = new Logger(mLogFilePath, mLogging);
		    return mLog;
	    }
    }
}


[GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
[SerializableAttribute()]
[XmlTypeAttribute(Namespace="http://schema.bank.example/FileStore")]
public enum MessageSeverity {

    Info,

    Warning,

    Error,

    Fatal,
}
}

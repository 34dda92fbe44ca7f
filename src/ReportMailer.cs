using System;
using System.Text;
using System.Net.Mail;
using System.Diagnostics;

using EllaVanLib;
using LogonReporter;

/// <summary>
/// Class to send emails to the task defined recipients.
/// </summary>
internal sealed class ReportMailer
{
	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="aInfo">Instance of the LogonReporter.TaskInfo class.</param>
	public ReportMailer(TaskInfo aInfo)
	{
		this._info = aInfo;
	}

	/// <summary>
	/// Builds the subject string and sends the report with licensing and update information.
	/// </summary>
	/// <param name="aHtmlBody">The body of the email.</param>
	public void SendReportWithSubject( string aHtmlBody )
	{
		string subject = Program.Title + Strings.SubjectSep + _info.Domain;
		SendDetailedReport( aHtmlBody, subject );
	}

	/// <summary>
	/// Sends the generated report by email.
	/// </summary>
	/// <param name="aHtmlBody">The HTML code of the report.</param>
	/// <param name="aSubject">The subject of the email.</param>
	public void SendDetailedReport( string aHtmlBody, string aSubject )
	{
		string currentLicenseInfo = GetCurrentLicensingStatus();
		string newsInfo = Updater.GenerateUpdateInfo(About.title, About.productCode, About.version, Program.ProductCode);
		// Marketing text is fetched only for the full version; otherwise this section is empty and
		// adds nothing to the body.
		string productMarketing = Program.IsFullVersion ? DB_Utils.GetReportsInfo2(Program.IsFullVersion, Program.Title + Strings.SubjectSep + _info.Profile, ResourceStrings.GetReportsInfoTitle(), string.Empty, Program.ProductCode) : string.Empty;

		string bodyFinal = string.Empty;
		// Each notice is added only when non-empty, so its trailing separator never appears on its
		// own; the report body always goes last.
		bodyFinal += string.IsNullOrEmpty(currentLicenseInfo) ? string.Empty : currentLicenseInfo + Strings.WrapperParagraphEnd;
		bodyFinal += string.IsNullOrEmpty(newsInfo) ? string.Empty : newsInfo + Strings.WrapperBlueTable;
		bodyFinal += string.IsNullOrEmpty(productMarketing) ? string.Empty : productMarketing;
		bodyFinal += aHtmlBody;

		SendMessage( bodyFinal, aSubject );
	}

	/// <summary>
	/// Sends the report as it is, with the default subject.
	/// </summary>
	/// <param name="aHtmlBody">The HTML code of the report.</param>
	public void SendSimpleReport( string aHtmlBody )
	{
		string subject = Program.Title + Strings.SubjectSep + _info.Domain;
		SendMessage( aHtmlBody, subject );
	}

	/// <summary>
	/// Send an email for each recipient of the task.
	/// </summary>
	/// <param name="aBodyEmail">The report to be sent.</param>
	/// <param name="aSubject">The subject of the email.</param>
	private void SendMessage(string aBodyEmail, string aSubject)
	{
		// With no recipients nothing is built or sent; only a warning is traced.
		if ( _info.Emails.Count == 0 )
		{
			Trace.TraceWarning( "Warning: Email list is empty. Email cannot be sent." );
			return;
		}

		// The subject is formatted into the opening HTML, then the body sits between fixed begin
		// and end fragments and the server line, in this order.
		string html = String.Format( ResourceStrings.GetSubjectFormat(), aSubject );
		html += ResourceStrings.GetHtmlEmailBodyBegin();
		html += aBodyEmail;
		html += String.Format( ResourceStrings.GetServerFormat(), AD_Utils.GetServer() );
		html += ResourceStrings.GetHtmlEmailBodyEnd();
		html += ResourceStrings.GetHtmlEmailEnd();


		// Each recipient gets a separate message, so one failing address is logged and the rest
		// are still sent.
		foreach (string email in _info.Emails)
		{
			using ( MailMessage msg = new MailMessage() )
			{
				msg.IsBodyHtml = true;
				msg.Subject = aSubject;
				msg.Body = html;
				try
				{
					SendSMTP(msg, email);
				}
				catch (Exception e)
				{
					Trace.TraceWarning(Strings.EmailError, email, e );
				}
			}
		}
	}

	/// <summary>
	/// Gets Current Version Status
	/// </summary>
	/// <returns></returns>
	private string GetCurrentLicensingStatus()
	{
		string currentLicenceInfo = string.Empty;
		if (Program.IsFullVersion)
		{
			if (Program.licenseHelper.IsEval())
			{
				//trial
				currentLicenceInfo = String.Format(ResourceStrings.GetDaysLeftFormat(), Program.licenseHelper.GetDaysLeft());
			}
			else
			{
				//full
				currentLicenceInfo = Program.licenseHelper.GenSupportExpireInfo(About.title);
			}
		}
		return currentLicenceInfo;
	}

	/// <summary>
	/// Send an email using SMTP.
	/// </summary>
	/// <param name="m">The email message.</param>
	/// <param name="email">The recipient's email address.</param>
	private void SendSMTP( MailMessage m, string email)
	{
		using (SmtpClient client = new SmtpClient())
		{
			client.Host = this._info.SmtpServer;
			client.Port = this._info.SmtpPort;
			// Timeout is in milliseconds, so 100000 gives each send 100 seconds.
			client.Timeout = 100000;
			client.Credentials = new System.Net.NetworkCredential();

			m.SubjectEncoding = System.Text.Encoding.UTF8;
			m.BodyEncoding = System.Text.Encoding.UTF8;

			// To is cleared before adding, so the message holds exactly one recipient.
			m.To.Clear();
			m.To.Add(email);

			// A sender without "@" is treated as a bare user name and given the task domain, e.g.
			// "reports" becomes "reports@" plus the domain.
			m.From = _info.SmtpFrom.Contains("@") ? new MailAddress(_info.SmtpFrom) : new MailAddress(_info.SmtpFrom + "@" + _info.Domain);

			client.Send(m);
		}
	}

	private TaskInfo _info;
}

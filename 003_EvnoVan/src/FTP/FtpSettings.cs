namespace EvnoVan.FTP
{
	/// <summary>
	/// Where and how a file is uploaded.
	/// </summary>
	public class FtpSettings
	{
		public string Host { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string TargetFolder { get; set; }
		public string SourceFile { get; set; }
		public bool Passive { get; set; }
		public int Port { get; set; }
	}
}

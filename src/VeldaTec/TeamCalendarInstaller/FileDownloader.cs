namespace FileDownloader
{	
	#region EventHandlers delegates
	public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedArgs e);
	public delegate void DownloadInitializationEventHandler(object sender, DownloadInitializingArgs e);
	public delegate void DownloadPercentageEventHandler(object sender, DownloadPercentageArgs e);
	#endregion
}

using System;
using System.Net;
using System.IO;

namespace FileDownloader
{
	/// <summary>
	/// Summary description for DownloadPercentage.
	/// </summary>
	public delegate void DownloadPercentageEventHandler(object sender, DownloadPercentageArgs args);

	/// <summary>
	/// Summary description for DownloadCompleted.
	/// </summary>
	public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedArgs args);
	/// <summary>
	/// Summary description for DownloadInitialization.
	/// </summary>
	public delegate void DownloadInitializationEventHandler(object sender, DownloadInitializingArgs args);

	/// <summary>
	/// Carries the byte count reached at failure, including any resumed range, so a caller can pass
	/// it back as range to resume.
	/// </summary>
	public class DownloadException : Exception
	{
		private Exception m_nestedException = null;
		private double m_bytesDownloaded = 0;
			
		public DownloadException() {}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="message"></param>
		public DownloadException(String message) : base(message)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="exceptionToBeNested"></param>
		/// <param name="message"></param>
		public DownloadException(Exception exceptionToBeNested, string message, double bytesDownloaded) : base(message)
		{
			m_nestedException = exceptionToBeNested;
			m_bytesDownloaded = bytesDownloaded;
		}

		public Exception NestedException
		{
			get
			{ 
				return m_nestedException; 
			}
		}

		/// <summary>
		/// Gets and sets the number of the Bytes downloaded
		/// </summary>
		public double BytesDownloaded
		{
			get 
			{
				return m_bytesDownloaded;
			}
			set 
			{
				m_bytesDownloaded = value;
			}
		}
	}

	
	public class Downloader
	{
		/// <summary>
		/// Download Percentage event definition
		/// </summary>
		public event DownloadPercentageEventHandler DownloadPercentageChanged;


		/// <summary>
		/// Download Completed event definition
		/// </summary>
		public event DownloadCompletedEventHandler DownloadCompleted;

		/// <summary>
		/// Download Initialization event definition
		/// </summary>
		public event DownloadInitializationEventHandler DownloadInitializing;

		public Downloader()
		{
			// Empty constructor 
		}

		/// <summary>
		/// Downloader has some defaults already, if you don't want to define these,
		/// use this function.
		/// </summary>
		/// <param name="downloadUrl">Url to be downloaded</param>
		/// <param name="localFileName">Where to save the file</param>
		public void DownloadFile(string downloadUrl, string localFileName)
		{
			// Ten progress events, starting from byte 0.
			DownloadFile(downloadUrl, localFileName, 10, 0);
		}
        
		/// <summary>
		/// Download function try to expect errors in WebExceptions and IOExceptions. These are the
		/// most common ones, most common reason to cause for Exceptions is somehing else than
		/// these two. The events are giving you notes from the progress and seems to work pretty well
		/// almost regardless of the situation. But, please not the Message and Filesize must be over certain
		/// lenght in order to things to work out.
		/// </summary>
		/// <param name="downloadUrl">Url to be downloaded</param>
		/// <param name="localFileName">Where to save the file</param>
		public void DownloadFile(string downloadUrl, string localFileName, int numberOfWantedUpdates, double range)
		{
			// Counting starts at range, so totals and percentages include the bytes already on
			// disk when resuming.
			int percentageNumber = (int)range; // Range of processed bytes
			int triggeredTime=0; // When last event was triggered
			int readedBytes=0; // How many bytes read since last time
			bool isSuccessfull=false; // Was the download process successful
            
			HttpWebRequest httpWebRequestObject = null;
			HttpWebResponse httpWebResponseObject = null;
			Stream httpInputStream=null;
			FileStream fileOutputStream=null;

			try
			{	
				// Let's noticy the progress event the process is about starting
				if(DownloadInitializing != null)
				{
					DownloadInitializing(this,new DownloadInitializingArgs(true));
				}

				// Create URI from download URL supplied and form the web request
				Uri downloadUri = new Uri(downloadUrl);
				httpWebRequestObject = (HttpWebRequest)WebRequest.Create(downloadUri.ToString());
				httpWebRequestObject.Method = "GET";
				// Requests bytes from range to the end. The response then holds only the rest, so
				// ContentLength counts the remaining bytes.
				httpWebRequestObject.AddRange("bytes",(int)range); // range is always 0 unless resuming
				// 30 seconds.
				httpWebRequestObject.Timeout = (int)new TimeSpan(0,0,30).TotalMilliseconds;

				// Get response for the HTTP Web Request object
				httpWebResponseObject = (HttpWebResponse)httpWebRequestObject.GetResponse();
				int contentLenght = (int)httpWebResponseObject.ContentLength; // Lenght of the response (download file)
				// Bytes per progress event, from integer division. Example: 90,000 remaining bytes
				// after a range of 10,000, with 10 updates, gives 10,000. Zero updates throws
				// DivideByZeroException, which is wrapped like any other failure.
				double eventTriggerCount = (contentLenght + (int)range)/numberOfWantedUpdates; // When to trigger events

                // Get resoinse for inputstream
				httpInputStream = httpWebResponseObject.GetResponseStream();

				// Stop the initialization
				if(DownloadInitializing != null)
				{
					DownloadInitializing(this,new DownloadInitializingArgs(false));
				}

				// Open up fileoutput in create/append mode if resume
				if(range > 0)
				{
					// Resuming appends to the partial file; a fresh start replaces it.
					fileOutputStream = new FileStream(localFileName,FileMode.Append);
				}
				else
				{
					fileOutputStream = new FileStream(localFileName,FileMode.Create);
				}
			    
				// Loop the file until no bytes are read left
				byte[] buffer = new byte[1024];
				while(0 != (readedBytes = httpInputStream.Read(buffer,0,1024))) // C# 'Assign & Test' - Nasty, but valid in C#
				{
					percentageNumber += readedBytes;

					fileOutputStream.Write(buffer,0,readedBytes); // write buffer to disk
			 			
					// Fires when the total passes the next multiple of eventTriggerCount. A
					// 1024-byte read that crosses two multiples fires once, and the following
					// reads catch up one multiple at a time.
					if(percentageNumber > (triggeredTime+1) * eventTriggerCount)
					{
						if(DownloadPercentageChanged != null) // trigger event is client's subscribed
						{
							// Multiplies in long so large files do not overflow, since 30,000,000
							// bytes times 100 exceeds Int32.MaxValue. Example: 45,000 of 100,000
							// gives 45.
							DownloadPercentageChanged(this, new DownloadPercentageArgs((int)((long)percentageNumber*100/(contentLenght+(int)range)), percentageNumber));
						}

						triggeredTime++;
					}
				}

				isSuccessfull = true;
			}
			catch (WebException e)
			{
				// Every failure leaves as a DownloadException with the byte count reached so far.
				throw new DownloadException(e, "WebException encountered, invalid URL or no connection", percentageNumber);
			}
			catch (IOException e)
			{
				throw new DownloadException(e, "IO Exception, probably invalid directory or file in input or output file", percentageNumber);
			}
			catch (Exception e)
			{
				throw new DownloadException(e, "Unknown exception, original Exception is nested for review", percentageNumber);
			}
			finally // clean up
			{
				// Close all handles
				if(fileOutputStream != null)
				{
					// Handles are closed whether or not the download succeeded.
					fileOutputStream.Close();
					fileOutputStream = null;
				}
		
				if(httpInputStream != null)
				{
					httpInputStream.Close();
					httpInputStream = null;
				}
				
				if(httpWebResponseObject != null)
				{
					httpWebResponseObject.Close();
					httpWebResponseObject = null;
				}

				if(httpWebRequestObject != null)
				{
					httpWebRequestObject = null;
				}

				// If everything went well, this event is triggered
				if(isSuccessfull && DownloadCompleted != null)
				{
					DownloadCompleted(this, new DownloadCompletedArgs(percentageNumber));
				}
			}
		}


	}

	#region Event Handler Classes

	/// <summary>
	/// Progress data: percent of the whole file and bytes counted so far, range included.
	/// </summary>
	public class DownloadPercentageArgs : EventArgs
	{		
		private int percentageCompleted;
		private int bytesDownloaded;

		/// <summary>
		/// Constructs a DownloadPercentageArgs object that encapsulates the information to
		/// be sent with the event DownloadPercentageChanged.
		/// </summary>
		/// <param name="percent">Integer defining the percentage of the file downloaded</param>
		/// <param name="bytesDownloaded">The number of bytes downloaded</param>
		public DownloadPercentageArgs(int percentageCompleted, int bytesDownloaded)
		{
			this.percentageCompleted = percentageCompleted;
			this.bytesDownloaded = bytesDownloaded;
		}

		/// <summary>
		/// Gets the integer value that defines where in the download process is the
		/// downloaded content currently.
		/// </summary>
		public int PercentageCompleted
		{
			get
			{
				return percentageCompleted;
			}
		}

		/// <summary>
		/// Gets the integer value that defines how many bytes has already been downloaded.
		/// </summary>
		public int BytesDownloaded
		{
			get
			{
				return bytesDownloaded;
			}
		}
	}

	/// <summary>
	/// "Empty" event class that is sent when Download process is completed.
	/// </summary>
	public class DownloadCompletedArgs : EventArgs
	{
		/// <summary>
		/// The number of bytes downloaded.
		/// </summary>
		private int bytesDownloaded;


		/// <summary>
		/// Gets the integer value that defines how many bytes had been downloaded.
		/// </summary>
		public int BytesDownloaded
		{
			get
			{
				return bytesDownloaded;
			}
		}

		/// <summary>
		/// Constructs a DownloadCompletedArgs object that encapsulates a generic event
		/// for the case where the download process has completed successfully.
		/// </summary>
		public DownloadCompletedArgs(int bytesDownloaded)
		{
			this.bytesDownloaded = bytesDownloaded;
		}
	}
	
	/// <summary>
	/// Sent with true before the request and with false once the response stream is open.
	/// </summary>
	public class DownloadInitializingArgs : EventArgs
	{
		private bool initializationBegun;

		public bool InitializationBegun
		{
			get
			{
				return initializationBegun;
			}
		}

		public DownloadInitializingArgs(bool initializationBegun)
		{
			this.initializationBegun = initializationBegun;
		}
	}

	#endregion
}

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Installer
{
	/// <summary>
	/// The file system of the device: the main memory and the storage cards the software can be installed on.
	/// </summary>
	public class FileSystem
	{
		#region Fields
		#region m_storageCardList
		/// <summary>
		/// The places the software can be installed on, read on first use.
		/// </summary>
		private StorageCardList m_storageCardList = null;
		#endregion
		#endregion

		#region Constructors
		#region FileSystem
		/// <summary>
		/// Constructor.
		/// </summary>
		public FileSystem()
		{
		}
		#endregion
		#endregion

		#region Properties
		#region StorageCardList
		/// <summary>
		/// The main memory of the device, then each storage card.
		/// </summary>
		public StorageCardList StorageCardList
		{
			get
			{
				// Built on first read only. Later reads return the same list, so cards inserted
				// afterwards are not seen.
				if (m_storageCardList == null)
				{
					m_storageCardList = ReadStorageCards();
				}
				return m_storageCardList;
			}
		}
		#endregion
		#endregion

		#region Methods
		#region ReadStorageCards
		/// <summary>
		/// Lists the main memory and the storage cards: the folders in the root of the file system that carry the Temporary attribute.
		/// </summary>
		private StorageCardList ReadStorageCards()
		{
			StorageCardList storageCardList = new StorageCardList();
			ulong freeBytesAvailable, totalBytes, totalFreeBytes;
			GetDiskFreeSpaceEx("\\", out freeBytesAvailable, out totalBytes, out totalFreeBytes);
			// The device entry always comes first and is the only one built with true as the last
			// argument.
			storageCardList.Add(new StorageCard(UIDGenerator.NewId(), "Device", freeBytesAvailable, totalBytes, "Device", true));
			DirectoryInfo root = new DirectoryInfo("\\");
			// The device entry was added from the root query above, so it is listed even when the
			// root directory check fails.
			if (root.Exists)
			{
				foreach (DirectoryInfo directory in root.GetDirectories())
				{
					// Only root folders carrying the Temporary flag count as storage cards.
					// Ordinary root folders are skipped.
					if ((directory.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
					{
						// Each card is queried through its root path. For example, a folder named
						// "Storage Card" is queried as "\Storage Card".
						GetDiskFreeSpaceEx("\\" + directory.Name, out freeBytesAvailable, out totalBytes, out totalFreeBytes);
						storageCardList.Add(new StorageCard(UIDGenerator.NewId(), directory.Name, freeBytesAvailable, totalBytes, directory.Name));
					}
				}
			}
			return storageCardList;
		}
		#endregion
		#endregion

		#region DLLImport
		#region coredll.dll
		[DllImport("coredll.dll")]
		private static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalBytes, out ulong totalFreeBytes);
		#endregion
		#endregion
	}
}

using System;
using System.Windows.Forms;

namespace Installer
{
	/// <summary>
	/// The StorageCard class cover properties that belong to a card such as the name, and free space available
	/// </summary>
	public class StorageCard
	{
		private int m_cardId;
		private String cardName;
		/// <summary>
		/// Sizes are unsigned 64-bit byte counts, so they can never be negative.
		/// </summary>
		private UInt64 freeBytesAvailable = 0;
		private UInt64 totalBytesAvailable = 0;
		private String m_cardPath;
		private bool m_isMainMemory = false;

		/// <summary>
		/// Property which returns or sets the id of a card
		/// </summary>
		public int CardId
		{
			set { m_cardId = value; }
			get { return m_cardId; }
		}

		/// <summary>
		/// A property which returns the name of a card
		/// </summary>
		public String CardName
		{
			get { return cardName; }
		}

		/// <summary>
		/// There is no setter, so the path is fixed by whichever constructor built the card.
		/// </summary>
		public String CardPath
		{
			get { return m_cardPath; }
		}
		/// <summary>
		/// A property which returns the free space in bytes available on the card
		/// </summary>
		public UInt64 FreeBytesAvailable
		{
			get { return freeBytesAvailable; }
		}
		/// <summary>
		/// A property which returns the total space in bytes available on the card
		/// </summary>
		public UInt64 TotalBytesAvailable
		{
			get { return totalBytesAvailable; }
		}

		/// <summary>
		/// Unlike name, path and sizes, this flag can still be changed after construction.
		/// </summary>
		public bool IsMainMemory
		{
			get { return m_isMainMemory; }
			set { m_isMainMemory = value; }
		}
		/// <summary>
		/// This constructor use when making a new instance of the StorageCard class
		/// </summary>
		/// <param name="cardId">The id of the card</param>
		/// <param name="cardName">The name of the card</param>
		/// <param name="freeBytesAvailable">The free disk space available on the card</param>
		/// <param name="totalBytesAvailable">The total disk space on the card</param>
		/// <param name="cardPath">The path to the card</param>
		public StorageCard(int cardId, String cardName, UInt64 freeBytesAvailable, UInt64 totalBytesAvailable, String cardPath, bool isMainMemory)
		{
			//Fill the class with the relevant information
			m_cardId = cardId;
			this.cardName = cardName;
			this.freeBytesAvailable = freeBytesAvailable;
			this.totalBytesAvailable = totalBytesAvailable;
			m_cardPath = cardPath;
			m_isMainMemory = isMainMemory;
		}

		/// <summary>
		/// IsMainMemory is left at its default of false; use the six-argument constructor to mark
		/// main memory.
		/// </summary>
		public StorageCard(int cardId, String cardName, UInt64 freeBytesAvailable, UInt64 totalBytesAvailable, String cardPath)
		{
			//Fill the class with the relevant information
			m_cardId = cardId;
			this.cardName = cardName;
			this.freeBytesAvailable = freeBytesAvailable;
			this.totalBytesAvailable = totalBytesAvailable;
			m_cardPath = cardPath;
		}

		/// <summary>
		/// Only name and path are set here, so CardId, FreeBytesAvailable and TotalBytesAvailable
		/// stay 0 and IsMainMemory stays false.
		/// </summary>
		public StorageCard(String cardName, String cardPath)
		{
			//Fill the class with the relevant information
			this.cardName = cardName;
			m_cardPath = cardPath;
		}
	}
}

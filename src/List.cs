/*
 * Typed lists over CollectionBase for application items, language options and storage cards; each
 * adds a typed Add and an indexer that casts what it reads back.
 */
using System.Collections;


namespace Installer
{
	/// <summary>
	/// Summary description for List.
	/// </summary>
	public class ApplicationListItemList : CollectionBase
	{
		public ApplicationListItemList()
		{
		}

		public ApplicationListItem this[int index]
		{
			// The cast throws InvalidCastException if an item of another type was put into the
			// list through the untyped IList; an index out of range throws
			// ArgumentOutOfRangeException.
			get {return (ApplicationListItem)List[index];}
			set {List[index] = value;}
		}

		public virtual void Add(ApplicationListItem dependency)
		{
			List.Add(dependency);
		}
	}

	/// <summary>
	/// Summary description for List.
	/// </summary>
	public class LanguageOptionList : CollectionBase
	{
		public LanguageOptionList()
		{
		}

		public LanguageOption this[int index]
		{
			get {return (LanguageOption)List[index];}
			set {List[index] = value;}
		}

		public virtual void Add(LanguageOption dependency)
		{
			List.Add(dependency);
		}
	}

	/// <summary>
	/// Summary description for List.
	/// </summary>
	public class StorageCardList : CollectionBase
	{
		public StorageCardList()
		{
		}

		public StorageCard this[int index]
		{
			get {return (StorageCard)List[index];}
			set {List[index] = value;}
		}

		public virtual void Add(StorageCard dependency)
		{
			List.Add(dependency);
		}
	}
}

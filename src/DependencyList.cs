/*
 * Typed list of Dependency objects on CollectionBase: the indexer and Add cast to and from
 * Dependency over the untyped inner list.
 */
using System.Collections;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Installer
{
	public class DependencyList : CollectionBase
	{
		public DependencyList()
		{
		}

		public Dependency this[int index]
		{
			get { return (Dependency)List[index]; }
			set { List[index] = value; }
		}

		public virtual void Add(Dependency dependency)
		{
			List.Add(dependency);
		}
	}
}

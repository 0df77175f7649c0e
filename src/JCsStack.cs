using System.Collections.Generic;

namespace JashanChittesh.Unity.Collections
{
	/// <summary>
	/// A last-in, first-out stack created with room for a given number of items.
	/// </summary>
	public class JCsStack<T> : Stack<T>
	{
		public JCsStack(int capacity) : base(capacity)
		{
		}
	}
}

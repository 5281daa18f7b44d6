/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class EmptyClass
	{
		public EmptyClass ()
		{
		}

	}
}

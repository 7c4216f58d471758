/*
 * Declares four PayKind values in the PAYKIND namespace: Read, Character, Background, Property.
 */
using UnityEngine;

namespace PAYKIND
{
	public enum PayKind
	{
		Read, Character, Background, Property
	}
}

/*
 * Declares an empty FindReferences class with no members or behavior.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

public class FindReferences
{
}

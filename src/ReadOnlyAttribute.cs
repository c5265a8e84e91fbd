/*
 * Empty marker attribute placed on serialized fields, such as TouchManager's zoom delta.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TelvaVo.WelvoNia;

public class ReadOnlyAttribute : PropertyAttribute
{

}

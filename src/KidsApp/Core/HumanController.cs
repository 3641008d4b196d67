/*
 * Empty component with no fields or methods.
 */
using UnityEngine;

namespace KidsApp.Core
{
	public class HumanController : MonoBehaviour
	{
	
	}
}

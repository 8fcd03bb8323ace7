using UnityEngine;

// Marks a feedback popup, so that the one shown now can be found and hidden before the next.
public class Enabled : MonoBehaviour
{
}

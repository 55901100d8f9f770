/*
 * Declares an empty component with no fields, methods or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccordionChildContent : MonoBehaviour
{

}

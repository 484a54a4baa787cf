/*
 * Empty subclass of ClickableObject that adds no members of its own.
 */
using UnityEngine;

public class OutroScript : ClickableObject {

}

/*
 * A ClickableObject with no start-up or scroll behaviour; Select runs the base selection and
 * always returns true.
 */
using UnityEngine;

public class RestoreTransactions : ClickableObject
{
	protected override void Start()
	{
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override bool Select()
	{
		base.Select();

		return true;
	}
	
	public override void Scroll(Vector2 fingerPos)
	{
	}
}

/*
 * A RAIN motor whose six overrides all have empty bodies, so Move and Face report false and no
 * hook moves or turns the body.
 */
using UnityEngine;

using RAIN.Action;
using RAIN.Core;
using RAIN.Navigation;
using RAIN.Motion;

public class CustomMotor : BasicMotor
{
	
	public override void BodyInit()
	{
	}
	
	public override void UpdateMotionTransforms()
	{
	}
	
	public override bool Move()
	{
		return false;
	}

    public override bool Face()
    {
        return false;
    }
	
	public override void Stop()
	{
	}
	
	public override void ApplyMotionTransforms()
	{
    }
}

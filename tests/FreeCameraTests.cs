/*
 * Drives the free camera through command scripts and checks the pose that results: orbiting with
 * the left button or a finger, pitch stopping at 89, ctrl-drag panning, right-drag and wheel zoom,
 * shift-drag turning the sky while the camera stays put, and F easing back to the default view.
 * The thirty-frame waits let the eased motion settle before the values are compared.
 */
using UnityEngine;
using Xunit;

public class FreeCameraTests : SceneTest
{
	Vector3 position { get { return scene.mainCamera.transform.position; } }

	[Fact]
	public void OrbitTurnsRoundTheFocus_AndPitchStopsAt89()
	{
		// 10 units of mouse are 50 degrees of yaw; a finger's pixels are scaled by 0.01.
		Play("frame 30; down Mouse0; move 10 0; frame; up Mouse0; frame 30");
		// The default yaw is 25, as the pan test expects, and the 10-unit drag adds 50, giving 75.
		Near(75f, euler.y);
		Near(16f, (position - new Vector3(0f, 2f, 0f)).magnitude);
		Play("touch 0 0 0 -1000; frame 30");
		Near(49f, euler.x);
		Play("down Mouse0; move 0 -100; frame; up Mouse0; frame 30");
		// A 100-unit drag would go well past the limit, so the pitch ends at 89.
		Near(89f, euler.x);
	}

	[Fact]
	public void CtrlDragPansTheFocus()
	{
		Play("frame 30");
		Vector3 before = position;
		// 10 units of mouse at distance 16 move the focus 8 along the camera's up.
		Play("down LeftControl; down Mouse0; move 0 10; frame; up Mouse0; up LeftControl; frame 30");
		Near(8f, (position - before).magnitude);
		Near(25f, euler.y);
	}

	[Fact]
	public void RightDragZooms_AndTheWheelStopsAtATenth()
	{
		Play("frame 30; down Mouse1; move 0 1; frame; up Mouse1; frame 30");
		Near(18.4f, scene.freeCamera.distance);
		Play("scroll 2; frame 30");
		Near(0.1f, scene.freeCamera.distance, 0.001f);
	}

	[Fact]
	public void ShiftDragTurnsTheSky_AndTheCameraStaysPut()
	{
		Play("frame 30");
		Vector3 before = position;
		float yaw = skyYaw;
		// Two frames of spin add 0.12 degrees each.
		Play("down LeftShift; down Mouse0; move 10 0; frame; up Mouse0; up LeftShift; frame");
		Near(yaw + 50.24f, skyYaw);
		Near(0f, (position - before).magnitude);
	}

	[Fact]
	public void FocusEasesBackToTheDefaultView()
	{
		Play("frame");
		Near(11.8f, scene.freeCamera.distance);
		Play("frame");
		Near(14.74f, scene.freeCamera.distance);
		Play("frame 30; down Mouse0; move 10 5; frame; up Mouse0; scroll 0.2; frame 30");
		Play("down F; frame; up F; frame 40");
		Near(25f, euler.x);
		Near(25f, euler.y);
		Near(16f, (position - new Vector3(0f, 2f, 0f)).magnitude);
	}
}

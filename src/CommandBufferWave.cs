/*
 * Adds a command buffer to the main camera that copies the finished frame into a temporary render
 * texture. The copy is exposed to shaders as the global texture _CommandGrabTexture. The buffer is
 * added once per camera, when this object is about to render, and removed from every camera
 * whenever the component is enabled, disabled or found inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class CommandBufferWave : MonoBehaviour
{
	Camera m_Cam;
	Dictionary<Camera,CommandBuffer> m_Cameras = new Dictionary<Camera, CommandBuffer>();

    void Cleanup ()
    {
        foreach( var cam in m_Cameras)
        {
            // Skips cameras that have been destroyed, whose Unity reference now compares as false.
            if (cam.Key)
            {
                cam.Key.RemoveCommandBuffer (CameraEvent.AfterEverything, cam.Value);
            }
        }

        m_Cameras.Clear ();
    }

    public void OnEnable ()
    {
        Cleanup();
    }

    public void OnDisable ()
    {
        Cleanup();
    }

	/// <summary>
	/// Unity calls this once for each camera that is about to render this object's renderer.
	/// </summary>
	public void OnWillRenderObject ()
	{
		var act = gameObject.activeInHierarchy && enabled;
		if (!act)
		{
            Cleanup();
			return;
		}
		
		var cam = Camera.main;
		if (!cam)
            return;

        CommandBuffer buf = null;
        // One buffer per camera is enough. Adding it again on every frame would copy the screen
        // several times.
        if (m_Cameras.ContainsKey(cam))
            return; 

        buf = new CommandBuffer {name = "Grab screen"};
        m_Cameras[cam] = buf;

		int screenCopyID = Shader.PropertyToID("_ScreenCopyTexture");
		// Sizes -1, -1 make the temporary texture match the camera's pixel size.
		buf.GetTemporaryRT (screenCopyID, -1, -1, 0, FilterMode.Trilinear);
		buf.Blit (BuiltinRenderTextureType.CurrentActive, screenCopyID);
		buf.SetGlobalTexture ("_CommandGrabTexture", screenCopyID);
		// AfterEverything captures the frame once all other rendering on this camera is done.
		cam.AddCommandBuffer (CameraEvent.AfterEverything, buf);
	}
}

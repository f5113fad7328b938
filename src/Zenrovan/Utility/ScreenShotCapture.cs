/*
 * Requests a screenshot from the ScreenShotManager singleton under an optionally timestamped name,
 * passing along an Image to receive it. TakePicture subscribes to the manager's static
 * OnNewScreenCapture event before asking for the capture. PictureTaken unsubscribes and then fires
 * onPictureTaken, so each request yields at most one callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zenrovan.Utility
{
	/// <summary>
	/// A Simple Screenshot capture that allows for applciation to capture and 
	/// save to it's peristent memory path
	/// </summary>
	public class ScreenShotCapture : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		[Tooltip("The image to apply the camera capture to")]
		private Image imageToApply;

		[SerializeField]
		[Tooltip("Mehods to invoke when a new picture is taken")]
		private UnityEvent onPictureTaken;

		[SerializeField]
		[Tooltip("If the captured image should be timestamped")]
		private bool timeStamp = true;

		/// <summary>
		/// Passed straight to DateTime.ToString, so standard .NET custom specifiers apply: mm means
		/// minutes, MM the month and HH the 24-hour hour.
		/// </summary>
		[SerializeField]
		[Tooltip("The time stamp format to apply")]
		private string timeStampFormat = "ssmmHHddMMyyyy";

		#endregion

		#region Public Methods
		
		/// <summary>
		/// Takes the image.
		/// </summary>
		/// <param name="imageName">The name to save the image as</param>
		public void TakePicture(string imageName)
		{
			// The timestamp is appended directly to imageName with no separator. With timeStamp
			// off, the name is used as given.
			string timeCode = timeStamp ? System.DateTime.Now.ToString(timeStampFormat) : string.Empty;

			// Subscribing before the request means the callback is caught even if the manager
			// raises the event during TakeScreenShot.
			ScreenShotManager.OnNewScreenCapture += PictureTaken;
			Singleton<ScreenShotManager>.Instance.TakeScreenShot(imageName + timeCode, imageToApply);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Pictures the taken.
		/// </summary>
		/// <param name="newPicture">New picture.</param>
		private void PictureTaken(Texture2D newPicture)
		{
			// Unsubscribing first makes this a one-shot handler, so later captures by other
			// callers do not fire this component's event.
			ScreenShotManager.OnNewScreenCapture -= PictureTaken;
			onPictureTaken.Invoke();
		}
		#endregion
    }
}

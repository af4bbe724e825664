/*
 * Loads an image file asynchronously into a RawImage, shows a spinner while loading and sets an
 * optional aspect-ratio fitter from the result. SetImageToPath decides whether to reload: a new
 * path or a changed last-write time starts a load, while a null path or a missing file clears the
 * display. Each load owns a cancellation token, and starting another load or clearing cancels it.
 * A finished load whose token is no longer current destroys its texture instead of showing it.
 */
using System.IO;
using System.Threading;
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.Procedures
{
	public class ImageLoaderAndDisplayer : MonoBehaviour
	{
		//============================================================
		// Fields (private instance)
		//============================================================

		[SerializeField] private RawImage _imageHolder = default;
		[SerializeField] private AspectRatioFitter _aspectRatioFitter = default;
		[SerializeField] private GameObject _loadingSpinner = default;

		/// <summary>
		/// Token of the load in flight, or null when none is running.
		/// </summary>
		private CancellationTokenSource _lastLoadTokenSource = null;

		private string _imagePath = null;
		/// <summary>
		/// Compared with the file's current write time when SetImageToPath gets the same path
		/// again.
		/// </summary>
		private System.DateTime _imageLastWriteTime = default;
		private bool _imageMissing = false;



		//============================================================
		// Methods (private)
		//============================================================

		private void OnDisable()
		{
			UnloadAndClear();
		}

		private void StopPreviousLoad()
		{
			if(_lastLoadTokenSource != null)
			{
				_lastLoadTokenSource.Cancel();
				_lastLoadTokenSource = null;
			}
		}



		//============================================================
		// Methods (public instance)
		//============================================================

		public void BeginLoading()
        {
			// A texture already on screen means there is nothing to prepare.
			if(_imageHolder != null && _imageHolder.texture != null)
            {
				// already showin
				return;
            }
			if(_imageMissing)
            {
				// cannot load preview in missing file
				return;
            }
			// Clearing the path and write time makes the next non-null SetImageToPath count as a
			// change and start a load.
			_imagePath = null;
			_imageLastWriteTime = default;

			_loadingSpinner.SetActive(true);
        }

		public void SetImageToPath(string imagePath)
		{
			bool changedPath = _imagePath != imagePath;
			_imagePath = imagePath;

			if (imagePath == null)
			{
				UnloadAndClear();
				return;
			}
			_imageMissing = !File.Exists(imagePath);
			if(_imageMissing)
			{
				UnloadAndClear();
				_imageMissing = true; // UnloadAndClear sets this to false
				return;
			}
			if(changedPath)
			{
				StartLoadAndShow(_imagePath);
				return;
			}

			var lastWriteTime = File.GetLastWriteTimeUtc(_imagePath);
			if (_imageLastWriteTime != lastWriteTime)
			{
				_imageLastWriteTime = lastWriteTime;
				StartLoadAndShow(_imagePath);
				return;
			}

			// With no reload needed the spinner is turned off; a started reload's completion turns it
			// off.
			_loadingSpinner.SetActive(false);
		}

		async void StartLoadAndShow(string imagePath)
		{
			if (imagePath == null)
				return;
			StopPreviousLoad();
			_loadingSpinner.SetActive(true);

			// A local copy is kept so the check after the await can tell whether a newer load or a
			// clear replaced this one.
			CancellationTokenSource myTokenSource = _lastLoadTokenSource = new CancellationTokenSource();
			var (success, texture2d) = await LoaderUtilities.LoadImageAsync(imagePath, 
				myTokenSource.Token, forceReadable:false);

			// A superseded or cancelled load destroys its own texture so it is not left
			// unreferenced.
			if(myTokenSource.IsCancellationRequested || myTokenSource != _lastLoadTokenSource)
			{
				if(success && texture2d != null)
				{
					Destroy(texture2d);
				}
				return;
			}
			_lastLoadTokenSource = null;
			if (!success)
			{
				_loadingSpinner.SetActive(false);
				SetErrorState("Failed to load " + Path.GetFileName(imagePath));
				return;
			}

			// The previous texture is destroyed before it is replaced, because this component
			// creates and owns the textures it shows.
			if(_imageHolder.texture != null)
            {
				Destroy(_imageHolder.texture);
			}

			_imageHolder.enabled = true;
			_imageHolder.texture = texture2d;

			_loadingSpinner.SetActive(false);

			if (_aspectRatioFitter != null)
			{
				// Example: a 1920x1080 texture gives an aspect ratio of about 1.78.
				_aspectRatioFitter.aspectRatio = texture2d.width / (float)texture2d.height;
			}
		}

		private void SetErrorState(string errMsg)
		{
			Debug.LogError(errMsg);
		}

		private void UnloadAndClear()
		{
			StopPreviousLoad();
			_imagePath = null;
			_imageMissing = false;
			_loadingSpinner.SetActive(false);
			// The image is disabled only when a texture was present to remove.
			if (_imageHolder.texture != null)
			{
				Destroy(_imageHolder.texture);
				_imageHolder.texture = null;
				_imageHolder.enabled = false;
			}
		}
	}
}

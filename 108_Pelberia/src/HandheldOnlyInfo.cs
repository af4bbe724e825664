/*
 * Shows why an action is unavailable. Setup picks the not-supported message when the user has
 * permission and the no-permission message otherwise. Clicking the button plays a shake animation,
 * shows the message at full opacity, waits, then fades the message out. OnDisable restores the
 * hidden state that the end of the shake routine would have set. Setup awaits the PlatformState
 * singleton before it sets the text and adds the click listener.
 */
using System.Collections;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class HandheldOnlyInfo : MonoBehaviour
{
	[Header("Values")]
	[SerializeField] private float _shakeAnimationSpeed = 1.5f;
	[SerializeField] private float _startFadeAfter = 2f;
	[SerializeField] private float _fadeDuration = 1f;
	
	[Header("Texts")]
	[SerializeField] private string _notSupportedtext;
	[SerializeField, FormerlySerializedAs("_notAuthorText")] private string _noPermissionText;

	[Header("References")]
	[SerializeField] private Button _button;
	[SerializeField] private Animation _shakeAnimation;
	[SerializeField] private TMP_Text _text;

	/// <summary>
	/// True while ShakeIcon runs. The click listener checks it so a new shake cannot start over a
	/// running one.
	/// </summary>
	private bool _playingAnim;
	private PlatformState _platformState;
	private Coroutine _shakeRoutine;
	
	public async void Setup(bool hasPermission)
	{
		_platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

		if (hasPermission)
		{
			_text.text = _notSupportedtext;
		}
		else
		{
			_text.text = _noPermissionText;
		}

		_button.onClick.AddListener(() =>
		{
			// Clicks during a running shake are ignored rather than restarting the animation.
			if (!_playingAnim)
			{
				_shakeRoutine = StartCoroutine(ShakeIcon());
			}
		});
			
		_shakeAnimation.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		// Stops an unfinished shake and then applies its end state. Without this, _playingAnim
		// could stay true and block every later click.
		if(_shakeRoutine != null)
			StopCoroutine(_shakeRoutine);
		
		_text.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
		_shakeAnimation.gameObject.SetActive(false);
		_playingAnim = false;
	}

	private IEnumerator ShakeIcon()
	{
		_playingAnim = true;
		_shakeAnimation.gameObject.SetActive(true);

		_text.color = Color.white;
		
		// The clip is looked up by name, so the Animation component must contain a clip called
		// WrongPinAnimation.
		_shakeAnimation["WrongPinAnimation"].speed = _shakeAnimationSpeed;
		_shakeAnimation.Play();
		yield return new WaitForSeconds(_startFadeAfter);

		float elapsed = 0f;
		while (elapsed < _fadeDuration)
		{
			elapsed += Time.deltaTime;
			// Alpha falls linearly from 1 to 0. For example, with a 1 s fade, 0.25 s elapsed gives
			// an alpha of 0.75.
			float normalizedTime = Mathf.Clamp01(elapsed / _fadeDuration);
			_text.color = new Color(Color.white.r, Color.white.g, Color.white.b, Mathf.Lerp(Color.white.a, 0, normalizedTime));
			yield return null;
		}
		
		// Forces full transparency even when the loop is skipped, for example when _fadeDuration
		// is 0 or less.
		_text.color = new Color(Color.white.r, Color.white.g, Color.white.b, 0);
		_shakeAnimation.gameObject.SetActive(false);
		_playingAnim = false;
	}
}

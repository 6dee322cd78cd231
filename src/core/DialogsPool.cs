/*
 * Queues modal dialogs and shows one at a time under a dedicated camera, with grayscale, low-pass
 * sound and a shaded backdrop while any are pending. DialogsPool keeps ordinary requests in a FIFO
 * queue and interrupting ones in a LIFO stack, and ShowNext always drains the stack first. During
 * a scene transition, showing is deferred to a coroutine that calls ShowNext once the transition
 * ends. DialogsPoolEffects is static and reads the pool through
 * SceneController.Instance.DialogsPool, so it works with that single pool instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using TouchScript;
using TouchScript.Layers;

public class DialogsPool
{
	public GameObject Camera;
	private Queue<Dialog> _basePool = new Queue<Dialog>();
	/// <summary>
	/// Interrupting and interrupted dialogs; ShowNext pops from here before touching _basePool.
	/// </summary>
	private Stack<Dialog> _priorityPool = new Stack<Dialog>();
	/// <summary>
	/// Dialog on screen now; null means none, which is what lets ShowDialog show a new one at once.
	/// </summary>
	private Dialog _current;
	private CameraLayer2D _cameraLayer;
	/// <summary>
	/// Non-null while a coroutine waits for a scene transition, which keeps a second waiter from
	/// starting.
	/// </summary>
	private Coroutine _waitForLoadingComplete;

    

	/// <summary>
	/// Creates the modal camera once, kept across scene loads and inactive until a dialog is shown;
	/// the screen-sized BoxCollider2D gives its touch layer a full-screen hit area, and the layer
	/// is inserted at index 0.
	/// </summary>
	public DialogsPool()
	{
		Camera = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/modalCamera"));
		Camera.transform.position = Help.ScreenCenter;
		Camera.SetActive(false);
		GameObject.DontDestroyOnLoad(Camera);
        
		BoxCollider2D area = Camera.AddComponent<BoxCollider2D>();
		area.size = Help.TargetScreenSize;
        
		_cameraLayer = Camera.GetComponent<CameraLayer2D>();
		TouchManager.Instance.AddLayer(_cameraLayer, 0);

	}

	public bool IsBackAction
	{
		get
		{
			return _priorityPool.Count > 0;
		}
	}
    
	public int Length
	{
		get
		{
			return _basePool.Count;
		}
	}
    
	/// <summary>
	/// Queues the dialog hidden and under the camera; it is shown right away only if nothing is
	/// current and no transition is pending, otherwise it waits for a later ShowNext.
	/// </summary>
	public void
	ShowDialog(Dialog dialog)
	{
		_basePool.Enqueue(dialog);
		dialog.Visible = false;
		dialog.transform.parent = Camera.transform;
        
        
		if (_current == null && !IsNeedToWait())
		{
			ShowNext();
		}
	}

	public void 
	ShowDialogImmediate(Dialog dialog)
	{
		if (_current == null)
		{
			ShowDialog(dialog);
		}
		else
		{
			// The current dialog is pushed before the new one, so the stack pops the new one now
			// and the hidden one next. Example: with A current, ShowDialogImmediate(B) leaves [A,
			// B]; ShowNext shows B, and the following call shows A again.
			_priorityPool.Push(_current);
			_current.AnimateOut(Dialog.CloseBehavior.Hide);
			_current = null;

			_priorityPool.Push(dialog);
			dialog.Visible = false;
			dialog.transform.parent = Camera.transform;
			if (!IsNeedToWait())
			{
				ShowNext();
			}
		}
	}
    
    
	/// <summary>
	/// fast only affects dialogs taken from the stack, such as one restored after an interruption;
	/// queued dialogs always use AnimateIn.
	/// </summary>
	public void
	ShowNext(bool fast = false)
	{
		// With nothing pending, clears the current dialog, gives touch back to the scene and hides
		// the camera.
		if (_basePool.Count == 0 && _priorityPool.Count == 0)
		{
			_current = null;
			SceneController.Instance.TouchEnabled = true;
			Camera.SetActive(false);
			return;
		}
		// Called before popping, so Count still includes the dialog about to show; with one
		// pending it is 1 and the effects start.
		DialogsPoolEffects.Show();
		SceneController.Instance.TouchEnabled = false;
        
		Camera.SetActive(true);

		
		// Moves the camera layer to the front if another layer got ahead of it; IndexOf returns -1
		// when absent, which is skipped too.
		int index = TouchManager.Instance.Layers.IndexOf(_cameraLayer);
		if (index > 0) 
			TouchManager.Instance.ChangeLayerIndex(index, 0);
        
		if (_priorityPool.Count > 0)
		{
			_current = _priorityPool.Pop();
			if(fast) 
			{
				_current.FastAnimateIn();
			} 
			else 
			{
				_current.AnimateIn();
			}
		}
		else
		{
			_current = _basePool.Dequeue();
			_current.AnimateIn();
		}		
		
		BackButtonHelper.Instance.Add(_current);
		_current.Visible = true;
	}

	/// <summary>
	/// Starts at most one waiting coroutine per transition and reports true while it runs, so calls
	/// made meanwhile only queue.
	/// </summary>
	private bool IsNeedToWait()
	{
		if (SceneTranslatorManager.Instance.TransitionInProgress && _waitForLoadingComplete == null)
		{
			_waitForLoadingComplete = SceneTranslatorManager.Instance.StartCoroutine(WaitForLoadingComplete());
		}
		return _waitForLoadingComplete != null;
	}

	private IEnumerator WaitForLoadingComplete()
	{
		while (SceneTranslatorManager.Instance.TransitionInProgress)
		{
			yield return null;
		}
		_waitForLoadingComplete = null;
		ShowNext();
	}

	public int Count
	{
		get
		{
			return _basePool.Count + _priorityPool.Count;
		}
	}
	
	public Transform Root
	{
		get
		{
			return Camera.transform;
		}
	}
}

public static class DialogsPoolEffects
{
	private const float SHOW_DURATION = 0.3f;
	private const float HIDE_DURATION = 0.3f;
	private const float OPACITY = 0.55f;
	/// <summary>
	/// Non-null exactly while the backdrop is up, which makes it the "effects shown" flag for Show
	/// and HideShade.
	/// </summary>
	private static RadialGradient _fade;


	/// <summary>
	/// The running grayscale coroutine, stopped before another starts so in and out fades never run
	/// at the same time.
	/// </summary>
	private static Coroutine Transition;

	public static void Show()
	{
		if (_fade!=null|| SceneController.Instance.DialogsPool.Count== 0)
		{
			return;
		}
		
		SoundManager.Instance.Lowpass(true);

		GameObject cameraHolder = SceneController.Instance.DialogsPool.Camera;
		if (Transition != null)
		{
			SceneController.Instance.StopCoroutine(Transition);
		}
		Transition = SceneController.Instance.StartCoroutine(AnimateIn());
        
		ShowShade();

		TouchManager.Instance.AddLayer(cameraHolder.GetComponent<CameraLayer2D>(), 0);
	}

	/// <summary>
	/// Reads the current saturation each frame, so it resumes where an interrupted AnimateOut
	/// stopped; at 1.4 per second a full fade from 1 to 0 takes about 0.71 s.
	/// </summary>
	private static IEnumerator AnimateIn()
	{
		float value = 0;
		do
		{
			SceneController.Instance.GrayscaleEffect.enabled = true;
			value = 1 - SceneController.Instance.GrayscaleEffect.saturation;
			value += Time.deltaTime * 1.4f;
			if (value > 1) value = 1;
			SceneController.Instance.GrayscaleEffect.saturation = 1 - value;
			yield return null;
		} while (value < 1);        
	}

	private static void ShowShade()
	{
		// Shade starts at opacity 0 at local z 10 under the camera, then after 0.2 s eases to 0.55
		// over 0.3 s while its UV shift moves from 0.15 to 0.1.
		_fade = new GameObject("Fade").AddComponent<RadialGradient>();
		_fade.Layer = Dialog.LAYER;
		_fade.ContentSize = Help.TargetScreenSize;
		_fade.transform.parent = SceneController.Instance.DialogsPool.Root;
		_fade.transform.localPosition = new Vector3(-_fade.ContentSize.x * 0.5f, -_fade.ContentSize.y * 0.5f, 10);
		_fade.Proportional = false;
		_fade.Color1 = new Color32(6, 0, 39, 255);
		_fade.Color2 = new Color32(6, 0, 39, 0);
		_fade.Opacity = 0;
		_fade.UvShift = 0.15f;
		_fade.UvSpread = 0.2f;
		_fade.UpdateView();
		_fade.RunAction(new ActionSequence(
			new ActionDelay(0.2f),
			new ActionEaseSinOut(new ActionUnion(
				new RadialGradient.ActionUvShiftTo(0.1f, SHOW_DURATION),
				new ActionOpacityTo(OPACITY, SHOW_DURATION)
			))));
	}


	/// <summary>
	/// Does nothing while dialogs are pending; otherwise restores sound and fades color back.
	/// </summary>
	public static void Hide()
	{
		if (SceneController.Instance.DialogsPool.Count != 0)
		{
			return;
		}
		SoundManager.Instance.Lowpass(false);

		if (Transition != null)
		{
			SceneController.Instance.StopCoroutine(Transition);
		}
		Transition = SceneController.Instance.StartCoroutine(AnimateOut());
		
		HideShade();
	}

	private static IEnumerator AnimateOut()
	{
		float value = 0;
		
		do
		{
			value = 1 - SceneController.Instance.GrayscaleEffect.saturation;
			value -= Time.deltaTime * 1.4f;
			if (value < 0) value = 0;
			SceneController.Instance.GrayscaleEffect.saturation = 1 - value;
			yield return null;
		} while (value > 0);
		// The effect is switched off only after saturation is back at 1.
		SceneController.Instance.GrayscaleEffect.enabled = false;

	}

	/// <summary>
	/// Reverses the show animation, then destroys the object; _fade is cleared at once so a
	/// following Show builds a fresh shade while the old one fades out.
	/// </summary>
	private static void HideShade()
	{
		if (_fade == null || SceneController.Instance.DialogsPool.Count != 0)
		{
			return;
		}
		_fade.StopAllActions();
		_fade.RunAction(new ActionSequence(
			new ActionDelay(0.1f),
			new ActionEaseSinIn(new ActionUnion(
				new RadialGradient.ActionUvShiftTo(0.15f, HIDE_DURATION),
				new ActionOpacityTo(0, HIDE_DURATION)
			)),
			new ActionDestroy(_fade.gameObject)));
		_fade = null;
	}
}

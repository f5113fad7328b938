/*
 * Tracks the player's hint count, stored through GameSaveManager, and turns the scene's hint file
 * from Resources/Hints/<scene name> into block placements that are compared, in list order, with
 * the blocks in the level. CheckHint finds the first placement no block satisfies. The input
 * handlers then use its index to open the shop, open the confirm prompt, or spawn a hint block
 * through ShowBlockPlacement, which charges the hint in UseHint. numberOfHints holds the real
 * count, while numberOfHintsForDisplay lags behind it on increases and drives the pips and text.
 */
using System.Collections;
using System.Collections.Generic;
using Zenrovan;
using Zenrovan.AnalyticData;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenrovan.Events;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Rewired;
using Zenrovan.Audio;
using UnityEngine.SceneManagement;

public class HintsManager : MonoBehaviour, IConfirmButtonHandler, IDismissButtonHandler, IShowHintHandler
{
	public const string FirstHintPrefsKey = "FirstHint";
	public const string InfiniteHintPrefsKey = "InfiniteHints";

	private const string AvailableHintPrefsKey = "AvailableHints";

	/// <summary>
	/// Fallback whenever no saved hint value exists yet, so a fresh save starts at 3 and AddHints
	/// on a fresh save adds to 3.
	/// </summary>
	private const int DefaultHintAmount = 3;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static helpers skip their UI work while it is
	/// null, except AddHints, which searches the scene first.
	/// </summary>
	private static HintsManager instance;

	[SerializeField] private GameObject darkBackground;
	[SerializeField] private Button infiniteHintButton;
	[SerializeField] private TextMeshProUGUI availableHintsText;
	[SerializeField] private TextMeshProUGUI availableHintsTextFall;
	[SerializeField] private Button[] hintButtons;
	[SerializeField] private Canvas playerUICanvas;
	[SerializeField] private GlobalEvent deselectAllEvent;
	[SerializeField] private TutorialData tutorialData;
	[SerializeField] private GameObject tutorialTapFinger;
	[SerializeField] private AudioCollection puzzleAlreadySolvedAudio;
	[SerializeField] private AudioClip useHintAudio;
	[SerializeField] private AudioPlayer audioPlayer;
	[SerializeField] private CustomAnalytics hintsUsedAnalytics;

	/// <summary>
	/// Only placeholders with a child Spawner add to blockPrefabs, so a placeholder without one
	/// shifts every later prefab down one index, and blockButtonOrder values refer to those shifted
	/// indexes.
	/// </summary>
	public GameObject[] blockButtonPlaceholders;		// For getting GameObject reference

	[System.Serializable]
	public struct HintData
	{
		/// <summary>
		/// Order matters: CheckHint walks this list front to back, and the first unmatched entry's
		/// index is the hint number used by IsHintUsed and UseHint.
		/// </summary>
		public List<BlockPlacement> blockPlacements;

		public static HintData Create()
		{
			return new HintData { blockPlacements = new List<BlockPlacement>() };
		}

		public void Add(BlockPlacement blockPlacement)
		{
			blockPlacements.Add(blockPlacement);
		}
	}

	[System.Serializable]
	public struct BlockPlacement
	{
		public int blockButtonOrder;
		public Vector3 position;
		public Quaternion rotation;
		/// <summary>
		/// Tested together with position when position.y is negative, and applied to the spawned
		/// hint block's MirrorTransform.
		/// </summary>
		public Vector3 mirrorPosition;
		public Quaternion mirrorRotation;

		public override string ToString()
		{
			return string.Format("Block Button: {0}, Position: {1}, Rotation: {2}", blockButtonOrder, position, rotation);
		}
	}

	private List<GameObject> blockPrefabs;	// For spawning the actual Prefab specific to this puzzle
	private HintData currentHintData;
	/// <summary>
	/// One flag per placement, sized in Start; it stays null without a hint file, and CheckHint
	/// then returns before any callback indexes it.
	/// </summary>
	private bool[] IsHintUsed;
	/// <summary>
	/// Only one spawned hint block is tracked; ShowBlockPlacement destroys the previous one before
	/// spawning the next.
	/// </summary>
	private BlockController currentHintBlock;

	public static HintsManager Instance { get { return instance; } }

	private Animator animator;

	/// <summary>
	/// Real remaining count; only UseHint, outside the tutorial, writes it back to the save.
	/// </summary>
	private int numberOfHints;
	private bool infiniteHints;
	/// <summary>
	/// Count actually drawn. UseHint snaps it down to numberOfHints at once, while increases are
	/// left for UpdateNumberOfHintsForDisplay to climb one step at a time.
	/// </summary>
	private int numberOfHintsForDisplay;
	/// <summary>
	/// Makes the tutorial grant in OnTutorialStepChange happen once per instance.
	/// </summary>
	private bool tutorialHintAdded;

	/// <summary>
	/// Saves the stored value plus amount, then adds amount to the live count without moving the
	/// shown count. Example: saved 3, amount 5 saves 8, numberOfHints goes 3 to 8, and the shown
	/// number stays 3 until five UpdateNumberOfHintsForDisplay calls raise it.
	/// </summary>
	public static void AddHints(int amount)
	{
		GameSaveManager.Instance.SetInt(AvailableHintPrefsKey, GameSaveManager.Instance.GetInt(AvailableHintPrefsKey, DefaultHintAmount) + amount);
		
		if (instance == null)
		{
			instance = FindObjectOfType<HintsManager> ();
		}

		if (instance != null)
		{
			instance.UpdateHintsDisplay (amount);
		}
	}

	public static void UpdateHintsStatus()
	{
		if (instance != null)
		{
			instance.CheckHintStatus();
		}
	}

	/// <summary>
	/// Persists the unlimited flag; without an instance the UI switches when Start reads the flag
	/// on the next load.
	/// </summary>
	public static void SetInfiniteHints()
	{
		GameSaveManager.Instance.SetInt(InfiniteHintPrefsKey, 1);

		if (instance != null)
		{
			instance.UpdateInfiniteHintsDisplay();
		}
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Settings and hint data load at once, but blockPrefabs stays null until the first frame has
	/// ended, and CheckHint ignores every request until then.
	/// </summary>
	IEnumerator Start ()
	{
		// Get animator
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		// Get the number of hints
		numberOfHints = GameSaveManager.Instance.GetInt(AvailableHintPrefsKey, DefaultHintAmount);
		numberOfHintsForDisplay = numberOfHints;
		if (GameSaveManager.Instance.GetInt(InfiniteHintPrefsKey, 0) == 1)
		{
			SetInfiniteHints();
		}

		// Update the hints display
		UpdateHintsDisplay (0);

		// Load the puzzle data for this level

		TextAsset textAsset = Resources.Load ("Hints/" + SceneManager.GetActiveScene().name, typeof(TextAsset)) as TextAsset;

		if (textAsset != null)
		{
			currentHintData = JsonUtility.FromJson<HintData>(textAsset.text);
			IsHintUsed = new bool[currentHintData.blockPlacements.Count];
		}
		else
		{
			// Without a hint file the main button is disabled and currentHintData keeps a null
			// list, so CheckHint returns early.
			hintButtons[0].interactable = false;
		}

		yield return new WaitForEndOfFrame();

		PopulateBlockPrefabs ();
	}

	public void PopulateBlockPrefabs()
	{
		if (blockPrefabs == null)
		{
			// Grab the actual prefabs from the block button spawns and store them
			blockPrefabs = new List<GameObject>();

			for (int i = 0; i < blockButtonPlaceholders.Length; i++)
			{
				GameObject placeHolder = blockButtonPlaceholders [i];
				Spawner blockSpawn = placeHolder.GetComponentInChildren<Spawner> ();

				if (blockSpawn != null)
				{
					blockPrefabs.Add (blockSpawn.Prefab);
				}
			}
		}
	}

	void OnDestroy()
	{
		// Resets the shared tutorial data to Default, then clears the static reference so the
		// static helpers stop reaching this destroyed object.
		tutorialData.SetTutorialStep(TutorialData.TutorialStepName.Default);
		instance = null;
	}

	public void OnMove ()
	{
		hintButtons [0].interactable = false;
		infiniteHintButton.interactable = false;
	}

	public void OnRewind ()
	{
		hintButtons [0].interactable = true;
		infiniteHintButton.interactable = true;
	}

	/// <summary>
	/// Toggles the confirm prompt. Opening runs CheckHint first: a solved puzzle only plays a
	/// sound; an unpaid hint with none left and no unlimited mode opens the shop; an already paid
	/// hint goes straight to CheckNextHint without asking; otherwise the prompt opens.
	/// </summary>
	public void ShowConfirm ()
	{
		deselectAllEvent.InvokeGlobal();

		if (animator.GetFloat ("Confirm") == 1)
		{
			// Hide
			animator.SetFloat ("Confirm", -1);
			// Closing replays the Confirm state on layer 1 with the parameter at -1, offset by the
			// current layer-1 state's length.
			animator.CrossFadeInFixedTime ("Confirm", 0.5F, 1, animator.GetCurrentAnimatorStateInfo (1).length);
		}
		else
		{
            // Show and check hints first
            CheckHint(() =>
            {
                puzzleAlreadySolvedAudio.PlayRandomClip();
            },
                (int hintNumber, BlockPlacement blockPlacement) =>
                {
                    if ((numberOfHints == 0) && (!IsHintUsed[hintNumber]) && (!infiniteHints))
                    {
                        // Show no more hints shop!
                        FindObjectOfType<IAPUIController>().ShowHintsMenu(null);
                    }
                    else
                    {
                        if (IsHintUsed[hintNumber])
                        {
                            CheckNextHint();
                        }
                        else
                        {

                            // Show hints menu
                            animator.SetFloat("Confirm", 1);
                            animator.CrossFadeInFixedTime("Confirm", 0.5F, 1);
                        }
                    }
                });
		}
	}

	/// <summary>
	/// Clears selection and the prompt, finishes step C1L1_1 or C1L1_5, then reruns CheckHint so
	/// the hint shown is the first placement still unmatched now, behind the same shop gate as
	/// ShowConfirm.
	/// </summary>
	public void CheckNextHint ()
	{
		deselectAllEvent.InvokeGlobal();
		OnDeselect();
		tutorialTapFinger.SetActive(false);

		if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_1)
		{
			tutorialData.CompleteTutorial(TutorialData.TutorialStepName.C1L1_1);
		}
		if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_5)
		{
			tutorialData.CompleteTutorial(TutorialData.TutorialStepName.C1L1_5);
		}

		CheckHint(() =>
		{
			puzzleAlreadySolvedAudio.PlayRandomClip();
		},
			(int hintNumber, BlockPlacement blockPlacement) =>
			{
				if ((numberOfHints == 0) && (!IsHintUsed[hintNumber]) && (!infiniteHints))
				{
					// Show no more hints shop!
					FindObjectOfType<IAPUIController>().ShowHintsMenu(null);
				}
				else
				{
					// All good, use the hint
					StopAllCoroutines();
					// StopAllCoroutines cancels any ShowBlockPlacement still waiting, so only the
					// latest request spawns; Start has finished by now because CheckHint needs
					// blockPrefabs.
					StartCoroutine(ShowBlockPlacement(blockPlacement, hintNumber));
				}
			});
	}

	public void OnDeselect ()
	{
		if (animator.GetFloat ("Confirm") == 1)
		{
			// Hide
			animator.SetFloat ("Confirm", -1);
			animator.CrossFadeInFixedTime ("Confirm", 0.5F, 1, animator.GetCurrentAnimatorStateInfo (1).length);
		}
	}

	/// <summary>
	/// Waits 1 second and then for stable blocks before charging through UseHint, so hiding the
	/// card before that point costs nothing.
	/// </summary>
	IEnumerator ShowBlockPlacement(BlockPlacement blockPlacement, int hintNumber)
	{
		// We want setting the card to auto-hide when the blocks are moving - to create a nice "wipe" effect
		playerUICanvas.sortingLayerName = "UI";
		// HideHints puts the canvas back to layer Block at order 9.
		playerUICanvas.sortingOrder = 14;

		deselectAllEvent.InvokeGlobal();

		// Show card over the scene
		animator.SetBool ("Show", true);

		// Update the hints display
		UpdateHintsDisplay (0);

		yield return new WaitForSeconds (1);

		// Wait til all previous blocks are done moving before showing the new hint - so we don't pick up any old ones in close proximit
		while (!BlockController.AllBlocksStable)
		{
			yield return null;
		}

		UseHint (hintNumber);

		// Destroy the current hint block
		if (currentHintBlock != null)
		{
			Destroy (currentHintBlock.gameObject);
		}

		// Spawn the hint block
		GameObject hintBlock = Instantiate(blockPrefabs[blockPlacement.blockButtonOrder], blockPlacement.position, blockPlacement.rotation);
		currentHintBlock = hintBlock.GetComponent<BlockController>();

		// Now we set it as a hint - set the colour and interactions
		currentHintBlock.SetAsHint ();

		// Mirrored blocks also get their mirror half placed from the stored mirror values.
		if (currentHintBlock.MirrorTransform != null)
		{
			Transform mirrorTransform = currentHintBlock.MirrorTransform.transform;
			mirrorTransform.position = blockPlacement.mirrorPosition;
			mirrorTransform.rotation = blockPlacement.mirrorRotation;
		}

		yield return new WaitForSeconds (0.5f);

		// HideHints refuses to close the card while either of these steps is current, so they are
		// finished half a second after the spawn.
		if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_2)
		{
			tutorialData.CompleteTutorial(TutorialData.TutorialStepName.C1L1_2);
		}
		else if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_6)
		{
			tutorialData.CompleteTutorial(TutorialData.TutorialStepName.C1L1_6);
		}
	}

	public void HideHints ()
	{
		// Keeps the card open during steps C1L1_2 and C1L1_6, and does nothing while this object
		// is inactive.
		if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_2 || tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_6 || !gameObject.activeSelf)
			return;
		
		// Hide the card
		if ((animator != null) && (animator.GetBool ("Show")))
		{
			// Show the hints in the block tin again, so put the sorting order back to the default for hints in the Tin
			playerUICanvas.sortingLayerName = "Block";
			playerUICanvas.sortingOrder = 9;

			// Hide this card
			StopAllCoroutines();
			// The StopAllCoroutines above cancels a ShowBlockPlacement that has not reached
			// UseHint yet.
			animator.SetBool ("Show", false);

			// Update the hints display
			UpdateHintsDisplay (0);

			// Destroy hint when hiding
			if (currentHintBlock != null)
			{
				// currentHintBlock is not cleared, so the next ShowBlockPlacement destroys it if
				// it still exists.
				currentHintBlock.HintBlockFadeOut();
			}
		}
	}

	// Called from hint button
	public void UseHint (int hintNumber)
	{
		// Each placement is charged at most once; reopening a used hint is free.
		if (IsHintUsed[hintNumber])
		{
			return;
		}

		hintsUsedAnalytics.Increment (1);
		IsHintUsed [hintNumber] = true;
		animator.SetBool ("CardShow", true);

		// Update the hints display
		UpdateHintsDisplay (0);

		// Example: 3 hints become 2, the shown count snaps to 2, and the falling text shows 3.
		numberOfHints--;
		numberOfHintsForDisplay = numberOfHints;

		// During the tutorial the decrement stays in memory only.
		if (!tutorialData.InTutorial())
		{
			GameSaveManager.Instance.SetInt(AvailableHintPrefsKey, numberOfHints);
		}

		// Update the hints display
		UpdateHintsDisplay (0);

		// UpdateInfiniteHintsDisplay nulls this text, so unlimited mode skips the fall trigger.
		if (availableHintsTextFall != null)
		{
			animator.SetTrigger ("TextFall");
		}

		audioPlayer.PlayLocalAudio (useHintAudio);
	}



	// Called at level start and when adding or taking away hints
	public void UpdateHintsDisplay (int amount)
	{
		// Add or take away hints and display it on the button
		numberOfHints += amount;

		// Button colour based on hints remaining
		ColorBlock buttonColours = hintButtons [0].colors;

		if ((numberOfHintsForDisplay > 0) || (infiniteHints))
		{
			buttonColours.normalColor = Color.white;
		}
		else
		{
			buttonColours.normalColor = Color.gray;
		}

		hintButtons [0].colors = buttonColours;

		// Buttons that show the number of hints remaining
		bool cardShow = animator.GetBool ("CardShow");
		// Pip i shows when the shown count exceeds i, or equals it while CardShow is set. With a
		// shown count of 2: without CardShow only pip 1 shows; with CardShow pips 1 and 2 show.
		for (int i = 1; i < hintButtons.Length; i++)
		{
			if ((!cardShow && (((numberOfHintsForDisplay > i) || (infiniteHints)))) || (cardShow && (((numberOfHintsForDisplay >= i) || (infiniteHints)))))
			{
				hintButtons[i].gameObject.SetActive(true);
			}
			else
			{
				hintButtons[i].gameObject.SetActive(false);
			}
		}

		// Both texts are nulled together in unlimited mode; the fall text holds one more than the
		// shown count.
		if (availableHintsText != null)
		{
			availableHintsText.text = numberOfHintsForDisplay.ToString ();
			availableHintsTextFall.text = (numberOfHintsForDisplay + 1).ToString ();
		}
	}

	// Called by animation event (so the whole number doesn't change at once
	public void UpdateNumberOfHintsForDisplay ()
	{
		// Raises the shown count by one per call until it meets numberOfHints; a shown count above
		// the real one is left as is and only redrawn.
		if (numberOfHintsForDisplay == numberOfHints)
			return;

		if (numberOfHintsForDisplay < numberOfHints)
		{
			numberOfHintsForDisplay++;
		}

		// Update the hints display
		UpdateHintsDisplay (0);
	}

	public void UpdateInfiniteHintsDisplay()
	{
		infiniteHints = true;

		// Update the hints display
		UpdateHintsDisplay (0);

		// Written before the fields are nulled, after which UpdateHintsDisplay leaves both texts
		// alone.
		availableHintsText.text = "∞";

		// Stop updating the number
		availableHintsText = null;
		availableHintsTextFall = null;
	}

	/// <summary>
	/// Sets CardShow when the first unmatched placement was already paid for; clears it otherwise
	/// or when everything matches.
	/// </summary>
	public void CheckHintStatus ()
	{
		CheckHint(() =>
		{
			animator.SetBool("CardShow", false);
			UpdateHintsDisplay(0);
		},
			(int hintNumber, BlockPlacement blockPlacement) =>
			{
				// An unmatched index of 1 means placement 0 already matches, which finishes step
				// C1L1_4.
				if (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_4 && hintNumber == 1)
				{
					deselectAllEvent.InvokeGlobal();
					tutorialData.CompleteTutorialUpTo(TutorialData.TutorialStepName.C1L1_4);
				}

				if (IsHintUsed[hintNumber])
				{
					animator.SetBool("CardShow", true);
					UpdateHintsDisplay(0);
				}
				else
				{
					animator.SetBool("CardShow", false);
					UpdateHintsDisplay(0);
				}
			});
	}

	public void OnTutorialStepChange (int step)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		// Tutorial grant of two hints. The first time ever, tracked in PlayerPrefs rather than the
		// save, the popup shows and the shown count drops to 0 so it climbs to the real total:
		// real 3 becomes 5, shown climbs from 0 to 5. Otherwise the shown count jumps by 2.
		if (step == (int)TutorialData.TutorialStepName.C1L1_3)
		{
			if (PlayerPrefs.GetInt(FirstHintPrefsKey, 0) == 0)
			{
				FindObjectOfType<IAPUIController>().ShowHintsPurchased(5);
				PlayerPrefs.SetInt(FirstHintPrefsKey, 1);
				numberOfHintsForDisplay = 0;
			}
			else if (!tutorialHintAdded)
			{
				numberOfHintsForDisplay+=2;
			}

			if (!tutorialHintAdded)
			{
				// Adds 2 to the in-memory count only; nothing is saved here.
				UpdateHintsDisplay (2);
				tutorialHintAdded = true;
			}
		}

		if ((step == (int)TutorialData.TutorialStepName.C1L1_3) || (step == (int)TutorialData.TutorialStepName.C1L1_7))
		{
			// This can run before Start has fetched the animator.
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}

			animator.SetTrigger ("TutorialShow");

			tutorialTapFinger.SetActive(true);
		}
	}

	/// <summary>
	/// Calls neither callback until data and prefabs exist; an empty list counts as solved. Each
	/// placement needs a non-hint block of the same prefab within position tolerance, and within
	/// rotation tolerance unless its collider is a BoxCollider2D. The first placement without one
	/// is reported and ends the search.
	/// </summary>
	public void CheckHint (System.Action correctCallback, System.Action<int, BlockPlacement> incorrectCallback)
	{
		if (blockPrefabs == null || currentHintData.blockPlacements == null)
		{
			return;
		}

		for (int i = 0; i < currentHintData.blockPlacements.Count; i++)
		{
			BlockPlacement blockPlacement = currentHintData.blockPlacements [i];

			bool correct = false;

			for (int j = 0; j < BlockController.AllBlockControllers.Count; j++)
			{
				BlockController blockController = BlockController.AllBlockControllers[j];

				if (blockController == null)
				{
					continue;
				}

				if (blockController.IsHint())
				{
					continue;
				}

				if (blockController.PrefabConnection.Prefab != blockPrefabs[blockPlacement.blockButtonOrder])
				{
					continue;
				}

				// Positive y tests the position alone, negative y tests it with mirrorPosition,
				// and y of exactly 0 passes neither branch.
				if (!(((blockPlacement.position.y > 0) && blockController.IsPositionWithinErrorThreshold(blockPlacement.position))
					|| ((blockPlacement.position.y < 0) && blockController.IsPositionWithinErrorThreshold(blockPlacement.position, blockPlacement.mirrorPosition))))
				{
					continue;
				}

				if ((blockController.BlockRenderer.GetComponent<Collider2D>() is BoxCollider2D) || (blockController.IsRotationWithinErrorThreshold(blockPlacement.rotation)))
				{
					correct = true;
					break;
				}
			}

			if (!correct)
			{
				// Callback for incorrect
				if (incorrectCallback != null)
				{
					incorrectCallback(i, blockPlacement);
				}

				return;
			}
		}

		// Callback for correct
		if (correctCallback != null)
		{
			correctCallback();
		}

		// Check that we're in the right part of the tutorial
		if ((tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_4) || (tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_8))
		{
			// Automatically move to the next tutorial step
			tutorialData.CompleteTutorialUpTo(TutorialData.TutorialStepName.C1L1_8);
		}
	}

	/// <summary>
	/// Hides a visible card, otherwise runs ShowConfirm.
	/// </summary>
	public void OnShowHint (BaseEventData eventData)
	{
		CursorController.UsingController = false;

		if (animator.GetBool ("Show"))
		{
			// Hint card is showing, let's hide it
			HideHints ();
		}
		else
		{
			ShowConfirm ();
		}
	}

	/// <summary>
	/// With the card showing, closes it and moves selection to the next available block button, or
	/// to nothing; otherwise skips the prompt and goes straight to CheckNextHint.
	/// </summary>
	public void OnConfirmButton (BaseEventData eventData)
	{
		if (animator.GetBool ("Show"))
		{
			// Hint card is showing, let's hide it
			HideHints ();

			BlockButtonController blockButton = BlockButtonController.GetNextAvailableBlockButton (false, false, false);
			EventSystem.current.SetSelectedGameObject (blockButton != null ? blockButton.gameObject : null);
		}
		else
		{
			CursorController.UsingController = false;
			CheckNextHint ();
		}
	}

	/// <summary>
	/// Closes the card or the prompt, then always moves selection to the next block button.
	/// </summary>
	public void OnDismissButton (BaseEventData eventData)
	{
		if (animator.GetBool ("Show"))
		{
			// Hint card is showing, let's hide it
			HideHints ();
		}
		else
		{
			OnDeselect ();
		}

		BlockButtonController blockButton = BlockButtonController.GetNextAvailableBlockButton (false, false, false);
		EventSystem.current.SetSelectedGameObject (blockButton != null ? blockButton.gameObject : null);
	}
}

/*
 * Runs a chain of block-puzzle sections. Start shows the first package, and each time the shared
 * section-finished event fires it moves on to the next package. Showing a package takes several
 * steps: it calls BlockController.HideAllBlocks, empties the inventory, hides every package and
 * points the camera at the section. It then applies the package's grid bounds and shows its world
 * objects. After a delay, the package's blocks are handed back to their inventories. OnDestroy
 * clears the static flag and writes fixed grid bounds back.
 */
using System.Collections;
using Zenrovan;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Events;
using UnityEngine;

public class BlockInitializer : MonoBehaviour
{
	/// <summary>
	/// True from Start until OnDestroy.
	/// </summary>
	public static bool Exist = false;
	
	public Inventory blockInventory;
	public EventHandlerBasic sectionFinishedEvent;
	public BlockPackage [] blockPackages;
	public TutorialData tutorialData;
	
	/// <summary>
	/// Index into blockPackages; starts at 0 and goes up by one per finished section.
	/// </summary>
	private int currentSection;
	private UnityStandardAssets.Cameras.AutoCam autoCam;
	
	private void Start() {
		Exist = true;
		
		autoCam = Camera.main.GetComponentInParent<UnityStandardAssets.Cameras.AutoCam>();

		sectionFinishedEvent.Initialize(this);
		sectionFinishedEvent.onInvoke += OnSectionFinished;
		AddSectionBlocks(1);
		// AddSectionBlocks has just set MoveInstantly to false, so the first section's target is
		// reached with it true; later sections only pass through AddSectionBlocks and keep it
		// false.
		autoCam.MoveInstantly = true;
	}

	private void OnDestroy() {
		Exist = false;
		sectionFinishedEvent.Destroy();
		// Each package's Initialize overwrites these static bounds, so they are put back here.
		BlockController.GridMaxX = 9;
		BlockController.GridMinX = -9;
		BlockController.GridMinY = -7.13f;
	}

	private void OnSectionFinished() {
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
		
		currentSection++;
		
		// Later sections wait 2 seconds before their blocks come back, against 1 second for the
		// first.
		AddSectionBlocks(2);
	}

	private void AddSectionBlocks(float delayTime) {
		autoCam.MoveInstantly = false;
		BlockController.HideAllBlocks();
		blockInventory.Empty();
		
		autoCam.SetTarget(blockPackages[currentSection].sectionTransform);
		
		// Every package is hidden, the current one included, so Hide must run before Initialize or
		// the current trigger would end up off.
		for (int i = 0; i < blockPackages.Length; i++) {
			blockPackages[i].Hide();
		}

		blockPackages[currentSection].Initialize(this);
		
		StartCoroutine(DelayInitializeBlockPackage(delayTime));
	}
	
	private IEnumerator DelayInitializeBlockPackage(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		// currentSection is read when the wait ends, not when the coroutine starts.
		blockPackages[currentSection].InitializeBlocks();
	}
	
	public void OnRewind() {
		// Only the first two sections undo a tutorial step; any other section does nothing.
		if (currentSection == 0) {
			tutorialData.UndoCompleteTutorial(TutorialData.TutorialStepName.Prologue1_5);
		}
		else if (currentSection == 1) {
			tutorialData.UndoCompleteTutorial(TutorialData.TutorialStepName.Prologue2_4);
		}
	}

	[System.Serializable]
	public class BlockPackage {
		
		public Transform sectionTransform;
		public GameObject trigger;
		public BlockController [] blockControllers;
		public GameObject [] worldObjects;
		public bool isLast;
		public float overrideGridMinX;
		public float overrideGridMaxX;
		public float overrideGridMinY;
		
		public void Hide() {
			trigger.SetActive(false);
			for(int i = 0; i < worldObjects.Length; i++) {
				worldObjects[i].GetComponent<Animator>().SetBool("Showing", false);
			}
		}

		public void Initialize(MonoBehaviour behaviour) {
			BlockController.GridMaxX = overrideGridMaxX;
			BlockController.GridMinX = overrideGridMinX;
			BlockController.GridMinY = overrideGridMinY;
			
			trigger.SetActive(true);

			for(int i = 0; i < worldObjects.Length; i++) {
				// When isLast, the final world object is shown through DelayShowPortal instead,
				// run on the passed MonoBehaviour because this plain class cannot start coroutines
				// itself.
				if (i == worldObjects.Length - 1 && isLast) {
					behaviour.StartCoroutine(DelayShowPortal());
				}
				else {
					worldObjects[i].GetComponent<Animator>().SetBool("Showing", true);
				}
			}
		}
		
		public void InitializeBlocks() {
			for (int i = 0; i < blockControllers.Length; i++) {
				blockControllers[i].Inventory.AddItem(blockControllers[i].PrefabConnection);
				blockControllers[i].OnDestroyEvent.Invoke();
			}
		}

		public IEnumerator DelayShowPortal() {
			// The "Visible" trigger fires at once, and "Showing" is set 3.5 seconds later.
			worldObjects[worldObjects.Length - 1].GetComponent<Animator>().SetTrigger("Visible");
			yield return new WaitForSeconds(3.5f);
			worldObjects[worldObjects.Length - 1].GetComponent<Animator>().SetBool("Showing", true);
		}
	}
}

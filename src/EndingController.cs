/*
 * Runs the level's ending sequence. It freezes every placed block's physics, then tweens the
 * placed blocks and their mirrored copies down one at a time, then drops the grid pieces in
 * shuffled order. Each landing spawns a particle effect and sometimes plays an impact sound. It
 * also fades the "Music Loop" audio source up at the start, and can fade it out later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrovan.Audio;
using DG.Tweening;

public class EndingController : MonoBehaviour
{
  public Transform[] topBlocks;
  public Transform[] bottomBlocks;
  public GameObject particlePrefab;
  public AudioPlayer audioPlayer;
  public AudioCollection impactCollection;
  /// <summary>
  /// Countdown that limits how often impact sounds play. See SpawnEffect.
  /// </summary>
  int audioCount;

  public void StartEnding()
  {
    StartCoroutine(DropBlocks());

    TurnUpWaveVolume();
  }

  IEnumerator DropBlocks()
  {
    yield return new WaitForSeconds(0.5f);

    for (int i = 0; i < Zenrovan.BlockController.AllBlockControllers.Count; i++)
    {
      var rbs = Zenrovan.BlockController.AllBlockControllers[i].GetComponentsInChildren<Rigidbody2D>();
      for (int r = 0; r < rbs.Length; r++)
      {
        // The bodies are made kinematic with zero gravity so that physics does not move the blocks
        // while the tweens place them.
        rbs[r].gravityScale = 0;
        rbs[r].isKinematic = true;
      }
    }

    for (int i = 0; i < Zenrovan.BlockController.AllBlockControllers.Count; i++)
    {
      var t = Zenrovan.BlockController.AllBlockControllers[i].transform;
      var mt = Zenrovan.BlockController.AllBlockControllers[i].MirroredRenderer.transform;
      if (mt.gameObject.activeInHierarchy)
      {
        // Unparenting lets the mirrored copy fall on its own. It no longer follows its block, and
        // local Y now means its height in the scene.
        mt.parent = null;
        mt.DOLocalMoveY(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() => 
        {
          // The effect uses the block's local x and y as the x and z of its position, with y set
          // to 0.
          SpawnEffect(new Vector3(mt.localPosition.x, 0, mt.localPosition.y));
          mt.gameObject.SetActive(false);
        });
        yield return new WaitForSeconds(0.1f);
      }
      // Each block waits 0.1 s after it starts to fall, and its mirror adds another 0.1 s. The
      // tweens overlap, so the blocks land one after another in a cascade.
      t.DOLocalMoveY(0, 0.5f).SetEase(Ease.InExpo).OnComplete(() => 
      {
        SpawnEffect(new Vector3(t.localPosition.x, 0, t.localPosition.y));
        t.gameObject.SetActive(false);
      });
      yield return new WaitForSeconds(0.1f);
    }

    List<int> topOrder = new List<int>();
    List<int> bottomOrder = new List<int>();
    for (int i = 0; i < topBlocks.Length; i++)
    {
      topOrder.Add(i);
    }

    for (int i = 0; i < bottomBlocks.Length; i++)
    {
      bottomOrder.Add(i);
    }

    Shuffle(topOrder);
    Shuffle(bottomOrder);

    int topTotal = topBlocks.Length;
    int bottomTotal = bottomBlocks.Length;

    int count = 0;
    // The loop runs as many times as the longer array. For example, with 5 top and 3 bottom blocks
    // it runs 5 times, and the last 2 passes move only top blocks. Both 0.1 s waits still happen
    // on every pass.
    while (count < topTotal || count < bottomTotal)
    {
      if (count < topTotal)
      {
        // Each closure captures its own t, because the variable is declared inside the loop body.
        // Top pieces tween to y = -1.1 and bottom pieces to y = 1.1.
        Transform t = topBlocks[topOrder[count]];
        float originY = t.localPosition.y;
        t.DOLocalMoveY(-1.1f, 0.5f).SetEase(Ease.InExpo).OnComplete(() => 
        {
          SpawnEffect(new Vector3(t.localPosition.x, 0, t.localPosition.y));
        });
      }
      yield return new WaitForSeconds(0.1f);

      if (count < bottomTotal)
      {
        Transform t = bottomBlocks[bottomOrder[count]];
        float originY = t.localPosition.y;
        t.DOLocalMoveY(1.1f, 0.5f).SetEase(Ease.InExpo).OnComplete(() => 
        {
          SpawnEffect(new Vector3(t.localPosition.x, 0, t.localPosition.y));
        });
      }
      yield return new WaitForSeconds(0.1f);

      count++;
    }
  }

  void SpawnEffect(Vector3 position)
  {
    Instantiate(particlePrefab, position, Quaternion.identity);

    // Plays a sound on the first effect, then skips two, and repeats. So effects 1, 4 and 7 are
    // heard.
    if (audioCount == 0)
    {
      audioCount = 2;
      //gravityblock wave prefab drop specific
      audioPlayer.PlayRandomLocalAudio(impactCollection);
    }
    else
      audioCount--;
  }

  //turn up volume of wave audio,
  // just before the grid pieces drop
  void TurnUpWaveVolume()
  {
    // The fade happens only if a "Music Loop" object with an AudioSource is found. Otherwise
    // nothing happens.
    GameObject wavePrefab = GameObject.Find("Music Loop");
    if (wavePrefab != null)
    {
      AudioSource waveAudio = wavePrefab.GetComponent<AudioSource>();
      if (waveAudio != null)
        waveAudio.DOFade(0.6f, 5);
    }
  }

  //public so it can be called from ending UnityEvent
  //after narrative has finished
  public void FadeOutWaveVolume()
  {
    GameObject wavePrefab = GameObject.Find("Music Loop");
    if (wavePrefab != null)
    {
      AudioSource waveAudio = wavePrefab.GetComponent<AudioSource>();
      if (waveAudio != null)
        waveAudio.DOFade(0, 1);
    }
  }

  // Fisher-Yates shuffle.
  static System.Random rng = new System.Random();
  /// <summary>
  /// Works from the end of the list toward the start. It swaps each position n with a random index
  /// from 0 to n, so a list of 0 or 1 items is left as it is. The rng is static and shared by all
  /// instances.
  /// </summary>
  public void Shuffle<T>(IList<T> list)
  {
    int n = list.Count;
    while (n > 1)
    {
      n--;
      int k = rng.Next(n + 1);
      T value = list[k];
      list[k] = list[n];
      list[n] = value;
    }
  }
}

/*
 * Plays the vine animations at the end of a chapter. The object hides itself one second after it
 * starts, then reappears when told to grow its vines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndChapterVineController : MonoBehaviour
{
  public Animator[] vineAnimators;
  public GameObject[] particles;
  
  /// <summary>
  /// As a coroutine, Start lets the object live for one second before it is deactivated.
  /// </summary>
  public IEnumerator Start(){
    yield return new WaitForSeconds(1f);
    
    this.gameObject.SetActive(false);
  }

  public void StartVineAnimations(){
    // The object has to be active before StartCoroutine, because an inactive object cannot run
    // coroutines.
    this.gameObject.SetActive(true);
    
    for (int i=0; i<particles.Length; i++){
      particles[i].SetActive(true);
    }
    
    
    StartCoroutine(StartVineAnimationsWithDelay());
  }
  
  IEnumerator StartVineAnimationsWithDelay()
  {
    for(int i = 0; i < vineAnimators.Length; i++)
    {
      vineAnimators[i].SetTrigger("Start");
      // The triggers are spaced 0.05 s apart. With 4 vines, the last one starts 0.15 s after the
      // first.
      yield return new WaitForSeconds(0.05f);
    }
  }
}

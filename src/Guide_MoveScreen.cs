/*
 * Loops forever: the hand rotates, then slides; unscaled time keeps it moving while paused.
 */
using UnityEngine;
using DG.Tweening;


public class Guide_MoveScreen : MonoBehaviour
{
	public GameObject hand;

	void Start () {
		Sequence seq = DOTween.Sequence();
		seq.Append(hand.transform.DOLocalRotate(new Vector3(0,0,-90),0.5f));
		seq.Append(hand.transform.DOLocalMoveX(-200,1));
		seq.SetLoops(-1);
		seq.SetUpdate(true);
	}
}

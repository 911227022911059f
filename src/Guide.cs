/*
 * Base for tutorial scripts; PassGuide does nothing here and subclasses override it.
 */
using UnityEngine;

public class Guide : MonoBehaviour
{
	public virtual void PassGuide(){

	}
}

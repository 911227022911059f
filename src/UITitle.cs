/*
 * Holds two sliders, hp and wk, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITitle : MonoBehaviour
{
    public Slider hp;
    public Slider wk;
}

/*
 * Two global static fields: a flag that starts false and a Font reference.
 */
using UnityEngine;

public class FuckXiaomi2a
{
    public static bool loseWord=false;
    public static Font fuckXiaomi2a;
}

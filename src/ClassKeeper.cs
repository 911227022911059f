/*
 * Holds one shared static instance each of nine SD_ types and seven GD_ types, reached elsewhere
 * as ClassKeeper.sdN and ClassKeeper.gdN. The class derives from MonoBehaviour but has no instance
 * members.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WB01.GD;
using WB01.SD;

public class ClassKeeper : MonoBehaviour
{
    /// <summary>
    /// These initializers run once, when the type is first used, so every caller sees the same
    /// objects unless code elsewhere reassigns the public fields.
    /// </summary>
    public static SD_AllSeeds sd0 = new SD_AllSeeds();
    public static SD_Item sd1 = new SD_Item();
    public static SD_JobLvUp sd2 = new SD_JobLvUp();
    public static SD_MatchHead sd3 = new SD_MatchHead();
    public static SD_MatchRole sd4 = new SD_MatchRole();
    public static SD_Scene sd5 = new SD_Scene();
    public static SD_SceneTimeLine sd6 = new SD_SceneTimeLine();
    public static SD_SoundDict sd7 = new SD_SoundDict();
    public static SD_Unit sd8 = new SD_Unit();

    public static GD_Battle gd0 = new GD_Battle();
    public static GD_Endless gd1 = new GD_Endless();
    public static GD_Match gd2 = new GD_Match();
    public static GD_Role gd3 = new GD_Role();
    public static GD_Story gd4 = new GD_Story();
    public static GD_Team gd5 = new GD_Team();
    public static GD_Unit gd6 = new GD_Unit();
}

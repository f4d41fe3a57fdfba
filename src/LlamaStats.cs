/*
 * Per-fighter data asset, loaded by name from Resources in the combat and movement code.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New LlamaStats", menuName = "LlamaStat")]
public class LlamaStats : ScriptableObject
{
    public float baseBalance;
    public float baseAtk;
    public float baseDef;
    public float baseSpd;
    public Color color;
    public string fighterName;
}

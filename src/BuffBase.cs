/*
 * Tags a buff pickup's visual object with which of the three effects it grants.
 */
using UnityEngine;

public class BuffBase : MonoBehaviour {

    public enum BuffType { Enrage, Speed, Renew };

    public BuffType buffType;
}

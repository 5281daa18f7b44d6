/*
 * Holds an item's star price and its shop identifier.
 */
using UnityEngine;

public class PurchaseableItem : MonoBehaviour
{
	[Header("Purchaseable")]
	public int starsCost = 200;

	public string shopID = "JSDJASJD*J!D()(NCMUN!XMJ!@S @J!CD*(!SDCJD!C(";
}

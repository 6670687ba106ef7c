/*
 * Abstract base component exposing a read-only, Inspector-set price, 1000 by default.
 */
using UnityEngine;

[AddComponentMenu("")]
public abstract class BaseShopElement : MonoBehaviour 
{
	[SerializeField] private int _price = 1000;
	
	public int Price
	{
		get { return _price; }
	}
}

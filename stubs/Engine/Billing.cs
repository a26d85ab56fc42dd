// Stand-in for the store's billing service: it answers unpaid; only a test's own call may set it paid.
using System;
using UnityEngine;
using UnityEngine.Events;

public class Billing : Component
{
	public static bool paid;
	public UnityEvent onPurchased = new UnityEvent();

	public void Buy()
	{
		Console.WriteLine(paid ? "Billing: paid" : "Billing: not paid");
		if (paid) onPurchased.Invoke();
	}
}

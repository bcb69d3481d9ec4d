// Stand-in for the store's billing plug-in. It answers unpaid: a purchase fails and a restore finds
// nothing. Only a test's own call to AnswerPaidForTest makes it answer paid. Answers come a second
// later, as a store's do, through onTransactionComplete (product id, paid).
using System;
using UnityEngine;

public static class InAppPurchaseHelper
{
	static bool answerPaid;

	public static event Action<string, bool> onTransactionComplete;

	public static void AnswerPaidForTest(bool paid) { answerPaid = paid; }

	public static void BuyProduct(string productId)
	{
		bool paid = answerPaid;
		Engine.Later(() => {
			Console.WriteLine("[store] purchase of " + productId + (paid ? " paid" : " failed"));
			onTransactionComplete?.Invoke(productId, paid);
		}, 1f);
	}

	public static void RestoreCompletedTransactions()
	{
		bool paid = answerPaid;
		Engine.Later(() => {
			Console.WriteLine(paid ? "[store] restored no.ads.jumprope" : "[store] restore found nothing");
			onTransactionComplete?.Invoke(paid ? "no.ads.jumprope" : null, paid);
		}, 1f);
	}
}

/*
 * Buys a preset set, reporting success or an ErrorCallback failure.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Message;

public interface IPresetsApiProvider
{	
	void BuySet(Action onSuccess, ErrorCallback onError);
}

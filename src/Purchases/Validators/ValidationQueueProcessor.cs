/*
 * Drains the validation queue on a coroutine, oldest file first, sending each stored receipt to
 * the purchase validator and reporting the outcome through the callbacks given to setCallbacks.
 * The loop pauses one second between commands and stops itself when the queue is empty, so start
 * must be called again after new entries arrive. A file is removed once it is settled; errors and
 * throwing callbacks leave it for the next pass.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine;

namespace Purchases.Validators
{
	public class ValidationQueueProcessor : IValidationQueueProcessor
	{
		readonly IValidationQueue _validationQueue;
		readonly IPurchaseValidator _purchaseValidator;
		readonly ICoroutineHost _coroutineHost;
		readonly ILog _log;
		readonly SandboxDetector _sandboxDetector;

		Action<string, string, bool> _onSuccess;
		Action<string, string> _onFail;
		bool _isStarted;

		public ValidationQueueProcessor (
			IValidationQueue validationQueue,
			IPurchaseValidator purchaseValidator,
			ICoroutineHost coroutineHost,
			ILog log,
			SandboxDetector sandboxDetector)
		{
			_validationQueue = validationQueue;
			_purchaseValidator = purchaseValidator;
			_coroutineHost = coroutineHost;
			_log = log;
			_sandboxDetector = sandboxDetector;
		}

		public void start ()
		{
			// A second start while the loop runs only logs a warning, so at most one loop is
			// active.
			if(!_isStarted)
			{
				_log.log("QueueProcessor: started");
				_isStarted = true;
				_coroutineHost.StartCoroutine(update());
			}
			else
				_log.logWarning("QueueProcessor: already started");
		}

		public void setCallbacks(Action<string, string, bool> success, Action<string, string> fail)
		{
			_onSuccess = success;
			_onFail = fail;
		}
		
		IEnumerator update ()
		{
			WaitForSeconds waiter = new WaitForSeconds(1f);
			while(true)
			{
				string commandToSend = _validationQueue.getFirstCommand();
				if(!string.IsNullOrEmpty(commandToSend))
				{
					yield return executeCommand(commandToSend);
				}
				else
				{
					// Clearing the flag lets a later start launch a new loop.
					_isStarted = false;
					_log.log("QueueProcessor: finished");
					yield break;
				}
				
				yield return waiter;
			}
		}
		
		IEnumerator executeCommand (string commandToSend)
		{
			PurchaseReceipt receipt;
			string productId;
			try
			{
				string command = _validationQueue.getCommandContent(commandToSend);
				receipt = externalLib.Json.ToObject<PurchaseReceipt>(command);
				productId = receipt.ParsedPayload.ParsedJson.productId;
			}
			catch(Exception ex)
			{
				_log.logException(ex);
				// A command that cannot be read or parsed is logged and stays in the queue, so the
				// next pass reads it again.
				yield break;
			}
			PurchaseValidationResult result = null;
			_purchaseValidator.ValidatePurchaseOnServer(receipt, res =>
			{
				result = res;
			});
			// Waits frame by frame until the validator's callback delivers a result.
			while(result == null)
				yield return null;
			switch(result.type)
			{
				case PurchaseValidationResult.SUCCESS:
					try
					{
						// The sandbox flag comes from the raw receipt payload; the success
						// callback receives the product id, transaction id and that flag.
						bool sandbox = _sandboxDetector.isSnadbox(receipt.Payload);
						_onSuccess.Invoke(productId, receipt.TransactionID, sandbox);
					}
					catch(Exception ex)
					{
						_log.logException(ex);
						// If the callback throws, including when setCallbacks was never called,
						// the file is kept and the purchase is offered again on the next pass.
						break;
					}
					_validationQueue.removeElement(commandToSend);
					// After removal the same receipt is posted to the server once more, with its
					// result discarded.
					_purchaseValidator.ValidatePurchaseOnServer(receipt, res => { });
					break;
				case PurchaseValidationResult.FAILED:
					try
					{
						_onFail.Invoke(productId, "invalid payment");
					}
					catch(Exception ex)
					{
						_log.logException(ex);
						break;
					}
					_validationQueue.removeElement(commandToSend);
					break;
				// A receipt the server reports closed is dropped, crediting nothing.
				case PurchaseValidationResult.CLOSED:
					_validationQueue.removeElement(commandToSend);
					break;
				// ERROR results leave the file in place, so it is retried on the next pass.
				case PurchaseValidationResult.ERROR:
					_log.logError(result.error);
					break;
			}
		}
	}
}

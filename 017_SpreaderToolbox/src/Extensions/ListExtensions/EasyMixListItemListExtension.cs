/*
 * Adds and removes EasyMixListItem entries keyed by their AppFilterElement. Both methods reject a
 * null list or a null element up front. AddItem refuses a second entry for the same element id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Exceptions;
using SpreaderToolbox.Models.UI;

namespace SpreaderToolbox.Extensions.ListExtensions
{
	public static class EasyMixListItemListExtension
	{
		public static void AddItem(this List<EasyMixListItem> easyMixListItems, AppFilterElement appFilterElement, Action updateFullValue)
		{
			if (easyMixListItems == null)
			{
				throw new NullReferenceException("List of EasyMixListItems cannot be null");
			}

			if (appFilterElement == null)
			{
				throw new ArgumentNullException("AppFilterElement cannot be null");
			}

			// Uniqueness is checked by AppFilterElement.id. This assumes every existing item
			// already has a non-null AppFilterElement.
			if (easyMixListItems.Any(x => x.AppFilterElement.id.Equals(appFilterElement.id)))
			{
				throw new DuplicateItemException($"An item for AppFilterElement : {appFilterElement.id} already exists");
			}

			// A new entry starts at zero amount and zero percentage, and keeps the caller's
			// callback in UpdateFullValue.
			var newItem = new EasyMixListItem
			{
				PercentageOverall = 0,
				Amount = 0,
				AppFilterElement = appFilterElement,
				UpdateFullValue = updateFullValue
			};

			easyMixListItems.Add(newItem);
		}

		public static void DeleteItem(this List<EasyMixListItem> easyMixListItems, AppFilterElement appFilterElement)
		{
			if (easyMixListItems == null)
			{
				throw new NullReferenceException("List of EasyMixListItems cannot be null");
			}

			if (appFilterElement == null)
			{
				throw new ArgumentNullException("AppFilterElement cannot be null");
			}

			// This throwaway item carries only the element. List.Remove finds its match through
			// EasyMixListItem's own Equals.
			var deleteItem = new EasyMixListItem
			{

				AppFilterElement = appFilterElement
			};

			// If no entry matches, Remove returns false. The result is discarded, so nothing
			// signals the miss.
			easyMixListItems.Remove(deleteItem);
		}
	}
}

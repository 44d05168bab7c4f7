/*
 * Registers pending expectations for incoming messages and fulfils the first one that matches a
 * predicate.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Selviria.IoM.ProductDatabase.Protocol {
	internal interface IExpectedMessageCollection<T> {
		void Add(ExpectedMessage<T> expectation);
		void Remove(ExpectedMessage<T> expectation);
		/// <summary>
		/// When this returns false, expectation may be null and must not be used.
		/// </summary>
		bool TryFulfill(Predicate<ExpectedMessage<T>> predicate, [MaybeNullWhen(false)] out ExpectedMessage<T> expectation);
	}
}

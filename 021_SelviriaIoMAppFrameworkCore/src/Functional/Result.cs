using System;

namespace Selviria.IoM.AppFramework.Core.Functional
{
    /// <summary>
    /// Either the value of a successful operation or the error of a failed one.
    /// </summary>
    public readonly struct Result<TValue, TError>
    {
        private readonly TValue value;
        private readonly TError error;

        public Result(TValue value)
        {
            this.value = value;
            this.error = default!;
            IsSuccess = true;
        }

        public Result(TError error)
        {
            this.value = default!;
            this.error = error;
            IsSuccess = false;
        }

        public bool IsSuccess { get; }

        /// <exception cref="InvalidOperationException">The result holds an error.</exception>
        public TValue GetValue() => IsSuccess ? value : throw new InvalidOperationException("The result holds an error, not a value");

        /// <exception cref="InvalidOperationException">The result holds a value.</exception>
        public TError GetError() => IsSuccess ? throw new InvalidOperationException("The result holds a value, not an error") : error;

        /// <summary>
        /// Maps the value or the error, whichever the result holds, to one outcome.
        /// </summary>
        public TOut Unwrap<TOut>(Func<TValue, TOut> onValue, Func<TError, TOut> onError) => IsSuccess ? onValue(value) : onError(error);
    }
}

/*
 * Pairs an access token with an optional refresh token as an immutable value compared by content.
 * Two pairs are equal when their access tokens are equal and their refresh tokens are either equal
 * or both null.
 */
using System;
using System.Runtime.CompilerServices;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.OAuth2 {
    internal readonly struct TokenPair : IEquatable<TokenPair> {
        public TokenPair(Token accessToken, Token refreshToken = null) {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
        }

        public Token AccessToken { get; }
        public Token RefreshToken { get; }


        public bool Equals(TokenPair other) {
            return AccessToken.Equals(other.AccessToken) && Equals(RefreshToken, other.RefreshToken);
        }

        public override bool Equals(object? obj) {
            return obj is TokenPair other && Equals(other);
        }

        public override int GetHashCode() {
            // Combines both tokens so that equal pairs give equal hashes; a null refresh token is
            // accepted.
            return HashCode.Combine(AccessToken, RefreshToken);
        }

        public static bool operator ==(TokenPair left, TokenPair right) {
            return left.Equals(right);
        }

        public static bool operator !=(TokenPair left, TokenPair right) {
            return !left.Equals(right);
        }
    }
}

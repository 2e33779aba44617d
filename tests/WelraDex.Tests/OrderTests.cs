using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Xunit;

namespace WelraDex.Tests
{
    public class OrderTests
    {
        private class Provider : DataProvider
        {
            public Provider() : base(ImportType.Imagery, Sources.Mapbox)
            {
            }

            public string Jwt => jwt;
        }

        /// <summary>
        /// A well-formed RS256 token that would make the import free, signed with a key of its own (not the service's).
        /// </summary>
        private static string ForeignToken()
        {
            using (var key = new RSACryptoServiceProvider(2048))
            {
                var payload = new Dictionary<string, object>
                {
                    { "exp", DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeSeconds() },
                    { "data", new Dictionary<string, object> { { "credits_required", 0 } } }
                };
                var encoder = new JwtEncoder(new RS256Algorithm(key, key), new JsonNetSerializer(), new JwtBase64UrlEncoder());
                return encoder.Encode(payload, (byte[])null);
            }
        }

        [Fact]
        public void ResponseFreeImport_RenewedLicenceIsAnsweredBeforeTheLicenceAndToken()
        {
            var provider = new Provider();
            Assert.Throws<RenewedLicenseException>(() => provider.ResponseFreeImport(
                new Dictionary<string, object> { { "status", "LICENSE_RENEWED" }, { "token", ForeignToken() } }));
            Assert.Null(typeof(License).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            Assert.Null(provider.Jwt);
        }

        /// <summary>
        /// JWT 6.1.0's DecodeToObject(token) only decodes the payload: it checks neither the signature nor the expiry,
        /// so VerifyToken must refuse a well-formed token that the service did not sign.
        /// </summary>
        [Fact]
        public void ResponseFreeImport_TokenNotSignedByTheServiceIsInvalid()
        {
            var provider = new Provider { isFreeImport = true };
            var e = Assert.Throws<RuntimeException>(() => provider.ResponseFreeImport(new Dictionary<string, object> { { "token", ForeignToken() } }));
            Assert.Equal("Invalid Token", e.Message);
            Assert.Null(provider.Jwt);
            Assert.False(provider.isFreeImport);
            Assert.Equal(100000, provider.creditsRequired);
        }
    }
}

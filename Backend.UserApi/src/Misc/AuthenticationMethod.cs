/*
 * Represents a sign-in method as a lowercased name, with a fixed set of shared instances. Parse
 * matches text case-insensitively against Choices and returns the shared instance when one
 * matches. Any other name gets a new instance, so known names compare equal by reference and
 * unknown ones do not.
 */
using System;
using System.Linq;

namespace Backend.UserApi.Misc
{
	public class AuthenticationMethod
    {
		public static readonly AuthenticationMethod OAuth = new AuthenticationMethod("OAuth");

		public static readonly AuthenticationMethod Live = new AuthenticationMethod("Live");

		public static readonly AuthenticationMethod Google = new AuthenticationMethod("Google");

		public static readonly AuthenticationMethod Twitter = new AuthenticationMethod("Twitter");

		public static readonly AuthenticationMethod Facebook = new AuthenticationMethod("Facebook");

		public static readonly AuthenticationMethod Anonymous = new AuthenticationMethod("Anonymous");

		public static readonly AuthenticationMethod Firebase = new AuthenticationMethod("Firebase");

		public static readonly AuthenticationMethod GitHub = new AuthenticationMethod("GitHub");

		public static readonly AuthenticationMethod Aura = new AuthenticationMethod("Aura");

		/// <summary>
		/// Static initializers run in text order, so this array must stay below the fields it lists
		/// or it would hold nulls.
		/// </summary>
		public static readonly AuthenticationMethod[] Choices =
		[
			OAuth, Live, Google, Twitter, Facebook, Anonymous, Firebase, GitHub, Aura
		];

        private AuthenticationMethod(string methodName)
        {
            Method = methodName.ToLowerInvariant();
        }

        public virtual string Method { get; }

        public static AuthenticationMethod Parse(string method)
        {
            Check.NotNull(method, nameof(method));

            // Example: "GOOGLE" returns Google itself, while "Custom" gives a new instance whose
            // Method is "custom".
            return Choices.FirstOrDefault(x => x.Method.Equals(method, StringComparison.OrdinalIgnoreCase)) ??
                   new AuthenticationMethod(method);
        }
        public override string ToString()
        {
            return Method;
        }
    }
}

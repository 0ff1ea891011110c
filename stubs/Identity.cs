// STAND-IN for ASP.NET Identity (Microsoft.AspNet.Identity, .EntityFramework and .Owin), which the package
// registry here does not serve. Only the members this project calls, doing the real work: salted PBKDF2
// password hashes, the user and password validators' rules, lockout, the security stamp, and sign-in through
// the OWIN stand-in's cookie (stubs/Owin.cs). Users live in the AspNetUsers table through EF6.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Microsoft.AspNet.Identity
{
    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
        public const string ExternalCookie = "ExternalCookie";
        public const string TwoFactorCookie = "TwoFactorCookie";
        public const string TwoFactorRememberBrowserCookie = "TwoFactorRememberBrowser";
    }

    public class IdentityResult
    {
        public IdentityResult(params string[] errors) { Errors = errors; Succeeded = errors.Length == 0; }
        public bool Succeeded { get; private set; }
        public IEnumerable<string> Errors { get; private set; }
        public static IdentityResult Success { get { return new IdentityResult(); } }
    }

    public class IdentityMessage
    {
        public string Destination { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        Task SendAsync(IdentityMessage message);
    }

    public interface IUserTokenProvider<TUser, TKey> { }

    public class PhoneNumberTokenProvider<TUser> : IUserTokenProvider<TUser, string>
    {
        public string MessageFormat { get; set; }
    }

    public class EmailTokenProvider<TUser> : IUserTokenProvider<TUser, string>
    {
        public string Subject { get; set; }
        public string BodyFormat { get; set; }
    }

    public interface IUserStore<TUser> : IDisposable
    {
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task<TUser> FindByIdAsync(string userId);
        Task<TUser> FindByNameAsync(string userName);
        Task<TUser> FindByEmailAsync(string email);
    }

    public class PasswordHasher
    {
        public string HashPassword(string password)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                // The stored value is the 16-byte salt followed by the 32-byte hash, 48 bytes in
                // all. ASP.NET Identity puts a zero format byte first (49 bytes), so a hash made
                // by one is not accepted by the other.
                return Convert.ToBase64String(pbkdf2.Salt.Concat(pbkdf2.GetBytes(32)).ToArray());
            }
        }

        public bool VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            if (hashedPassword == null || providedPassword == null) return false;
            var bytes = Convert.FromBase64String(hashedPassword);
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, bytes.Take(16).ToArray(), 1000))
            {
                return pbkdf2.GetBytes(32).SequenceEqual(bytes.Skip(16));
            }
        }
    }

    public class PasswordValidator
    {
        public int RequiredLength { get; set; }
        public bool RequireNonLetterOrDigit { get; set; }
        public bool RequireDigit { get; set; }
        public bool RequireLowercase { get; set; }
        public bool RequireUppercase { get; set; }

        public Task<IdentityResult> ValidateAsync(string item)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(item) || item.Length < RequiredLength)
                errors.Add(string.Format("Passwords must be at least {0} characters.", RequiredLength));
            else
            {
                // Unlike the library, a too-short password reports only that error here, and each
                // failed rule is its own error rather than part of one joined message.
                if (RequireNonLetterOrDigit && item.All(char.IsLetterOrDigit)) errors.Add("Passwords must have at least one non letter or digit character.");
                if (RequireDigit && !item.Any(char.IsDigit)) errors.Add("Passwords must have at least one digit ('0'-'9').");
                if (RequireLowercase && !item.Any(char.IsLower)) errors.Add("Passwords must have at least one lowercase ('a'-'z').");
                if (RequireUppercase && !item.Any(char.IsUpper)) errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
            }
            return Task.FromResult(new IdentityResult(errors.ToArray()));
        }
    }

    public class UserValidator<TUser> where TUser : IdentityUser
    {
        private readonly UserManager<TUser> manager;

        public UserValidator(UserManager<TUser> manager) { this.manager = manager; AllowOnlyAlphanumericUserNames = true; }

        public bool AllowOnlyAlphanumericUserNames { get; set; }
        public bool RequireUniqueEmail { get; set; }

        public async Task<IdentityResult> ValidateAsync(TUser user)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(user.UserName))
                errors.Add("Name cannot be null or empty.");
            else if (AllowOnlyAlphanumericUserNames && !Regex.IsMatch(user.UserName, @"^[A-Za-z0-9@_\.]+$"))
                errors.Add(string.Format("User name {0} is invalid, can only contain letters or digits.", user.UserName));
            else
            {
                var owner = await manager.FindByNameAsync(user.UserName);
                if (owner != null && owner.Id != user.Id) errors.Add(string.Format("Name {0} is already taken.", user.UserName));
            }
            if (RequireUniqueEmail)
            {
                if (string.IsNullOrWhiteSpace(user.Email))
                    errors.Add("Email cannot be null or empty.");
                else if (!Regex.IsMatch(user.Email, @"^[^@\s]+@[^@\s]+$"))
                    errors.Add(string.Format("Email '{0}' is invalid.", user.Email));
                else
                {
                    var owner = await manager.Store.FindByEmailAsync(user.Email);
                    if (owner != null && owner.Id != user.Id) errors.Add(string.Format("Email '{0}' is already taken.", user.Email));
                }
            }
            return new IdentityResult(errors.ToArray());
        }
    }

    public class UserManager<TUser> : IDisposable where TUser : IdentityUser
    {
        public const string SecurityStampClaimType = "AspNet.Identity.SecurityStamp";
        private const string IdentityProviderClaimType = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";
        private readonly Dictionary<string, IUserTokenProvider<TUser, string>> twoFactorProviders = new Dictionary<string, IUserTokenProvider<TUser, string>>();

        public UserManager(IUserStore<TUser> store)
        {
            Store = store;
            UserValidator = new UserValidator<TUser>(this);
            PasswordValidator = new PasswordValidator();
            PasswordHasher = new PasswordHasher();
        }

        internal IUserStore<TUser> Store { get; private set; }
        public UserValidator<TUser> UserValidator { get; set; }
        public PasswordValidator PasswordValidator { get; set; }
        public PasswordHasher PasswordHasher { get; set; }
        public bool UserLockoutEnabledByDefault { get; set; }
        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }
        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
        public IIdentityMessageService EmailService { get; set; }
        public IIdentityMessageService SmsService { get; set; }
        public IUserTokenProvider<TUser, string> UserTokenProvider { get; set; }

        public void RegisterTwoFactorProvider(string twoFactorProvider, IUserTokenProvider<TUser, string> provider)
        {
            twoFactorProviders[twoFactorProvider] = provider;
        }

        public Task<TUser> FindByIdAsync(string userId) { return Store.FindByIdAsync(userId); }

        public Task<TUser> FindByNameAsync(string userName) { return Store.FindByNameAsync(userName); }

        public async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            var errors = (await UserValidator.ValidateAsync(user)).Errors.Concat((await PasswordValidator.ValidateAsync(password)).Errors).ToArray();
            if (errors.Length > 0) return new IdentityResult(errors);
            user.PasswordHash = PasswordHasher.HashPassword(password);
            user.SecurityStamp = Guid.NewGuid().ToString();
            user.LockoutEnabled = UserLockoutEnabledByDefault;
            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> ChangePasswordAsync(string userId, string currentPassword, string newPassword)
        {
            var user = await FindUserAsync(userId);
            if (!PasswordHasher.VerifyHashedPassword(user.PasswordHash, currentPassword)) return new IdentityResult("Incorrect password.");
            return await SetPasswordAsync(user, newPassword);
        }

        public async Task<IdentityResult> RemovePasswordAsync(string userId)
        {
            var user = await FindUserAsync(userId);
            user.PasswordHash = null;
            user.SecurityStamp = Guid.NewGuid().ToString();
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> AddPasswordAsync(string userId, string password)
        {
            var user = await FindUserAsync(userId);
            if (user.PasswordHash != null) return new IdentityResult("User already has a password set.");
            return await SetPasswordAsync(user, password);
        }

        public Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            return Task.FromResult(PasswordHasher.VerifyHashedPassword(user.PasswordHash, password));
        }

        public bool IsLockedOut(TUser user)
        {
            return user.LockoutEnabled && user.LockoutEndDateUtc > DateTime.UtcNow;
        }

        /// <summary>Counts a failed sign-in; the last one allowed locks the user out for DefaultAccountLockoutTimeSpan.</summary>
        public async Task AccessFailedAsync(TUser user)
        {
            user.AccessFailedCount++;
            if (user.LockoutEnabled && user.AccessFailedCount >= MaxFailedAccessAttemptsBeforeLockout)
            {
                user.LockoutEndDateUtc = DateTime.UtcNow.Add(DefaultAccountLockoutTimeSpan);
                user.AccessFailedCount = 0;
            }
            await Store.UpdateAsync(user);
        }

        public async Task ResetAccessFailedCountAsync(TUser user)
        {
            user.AccessFailedCount = 0;
            await Store.UpdateAsync(user);
        }

        public Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            // No role claims or stored user claims are added, unlike the library's identity
            // factory.
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.NameIdentifier, user.Id),
                new Claim(ClaimTypes.Name, user.UserName),
                new Claim(IdentityProviderClaimType, "ASP.NET Identity"),
                new Claim(SecurityStampClaimType, user.SecurityStamp ?? "")
            }, authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            return Task.FromResult(identity);
        }

        private async Task<TUser> FindUserAsync(string userId)
        {
            var user = await Store.FindByIdAsync(userId);
            if (user == null) throw new InvalidOperationException("UserId not found.");
            return user;
        }

        private async Task<IdentityResult> SetPasswordAsync(TUser user, string password)
        {
            var result = await PasswordValidator.ValidateAsync(password);
            if (!result.Succeeded) return result;
            user.PasswordHash = PasswordHasher.HashPassword(password);
            user.SecurityStamp = Guid.NewGuid().ToString();
            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Store is not disposed here, while the library's UserManager disposes it.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public IdentityUser() { Id = Guid.NewGuid().ToString(); }
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public bool LockoutEnabled { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public int AccessFailedCount { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        /// <summary>
        /// throwIfV1Schema is ignored here. The library checks for the older schema and throws when
        /// this is true.
        /// </summary>
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema) : base(nameOrConnectionString) { }

        public virtual IDbSet<TUser> Users { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
        }
    }

    public class UserStore<TUser> : IUserStore<TUser> where TUser : IdentityUser
    {
        private readonly DbContext context;

        public UserStore(DbContext context) { this.context = context; }

        public Task CreateAsync(TUser user) { context.Set<TUser>().Add(user); return context.SaveChangesAsync(); }
        /// <summary>
        /// This only saves what the context already tracks. The library's store first marks the
        /// user as modified, so an untracked user is written there but not here.
        /// </summary>
        public Task UpdateAsync(TUser user) { return context.SaveChangesAsync(); }
        public Task<TUser> FindByIdAsync(string userId) { return context.Set<TUser>().FirstOrDefaultAsync(u => u.Id == userId); }
        public Task<TUser> FindByNameAsync(string userName) { return context.Set<TUser>().FirstOrDefaultAsync(u => u.UserName == userName); }
        public Task<TUser> FindByEmailAsync(string email) { return context.Set<TUser>().FirstOrDefaultAsync(u => u.Email == email); }
        public void Dispose() { }
    }
}

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector { }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    using Microsoft.Owin.Security.DataProtection;

    /// <summary>The host hands no data protection provider on, so no user token provider is made.</summary>
    public class IdentityFactoryOptions<T>
    {
        public IDataProtectionProvider DataProtectionProvider { get; set; }
    }

    public class DataProtectorTokenProvider<TUser> : IUserTokenProvider<TUser, string>
    {
        public DataProtectorTokenProvider(IDataProtector protector) { Protector = protector; }
        public IDataProtector Protector { get; private set; }
    }

    public enum SignInStatus { Success, LockedOut, RequiresVerification, Failure }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : IdentityUser
    {
        public SignInManager(UserManager<TUser> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager; AuthenticationManager = authenticationManager;
        }

        public UserManager<TUser> UserManager { get; private set; }
        public IAuthenticationManager AuthenticationManager { get; private set; }

        public virtual Task<ClaimsIdentity> CreateUserIdentityAsync(TUser user)
        {
            return UserManager.CreateIdentityAsync(user, DefaultAuthenticationTypes.ApplicationCookie);
        }

        public async Task SignInAsync(TUser user, bool isPersistent, bool rememberBrowser)
        {
            var identity = await CreateUserIdentityAsync(user);
            AuthenticationManager.SignOut(DefaultAuthenticationTypes.ExternalCookie, DefaultAuthenticationTypes.TwoFactorCookie);
            // isPersistent and rememberBrowser are ignored here, while the library passes
            // isPersistent on to the cookie.
            AuthenticationManager.SignIn(identity);
        }

        public async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            var user = await UserManager.FindByNameAsync(userName);
            if (user == null) return SignInStatus.Failure;
            if (UserManager.IsLockedOut(user)) return SignInStatus.LockedOut;
            if (await UserManager.CheckPasswordAsync(user, password))
            {
                await UserManager.ResetAccessFailedCountAsync(user);
                // RequiresVerification is never returned here. The library returns it for users
                // who have two-factor sign-in enabled.
                await SignInAsync(user, isPersistent, false);
                return SignInStatus.Success;
            }
            if (shouldLockout)
            {
                await UserManager.AccessFailedAsync(user);
                if (UserManager.IsLockedOut(user)) return SignInStatus.LockedOut;
            }
            return SignInStatus.Failure;
        }

        public void Dispose() { }
    }

    public static class SecurityStampValidator
    {
        /// <summary>Once validateInterval has passed since the cookie was issued, a user that is gone or whose
        /// security stamp changed is signed out; otherwise the identity is made anew.</summary>
        public static Func<CookieValidateIdentityContext, Task> OnValidateIdentity<TManager, TUser>(TimeSpan validateInterval, Func<TManager, TUser, Task<ClaimsIdentity>> regenerateIdentity)
            where TManager : UserManager<TUser> where TUser : IdentityUser
        {
            return async context =>
            {
                if (DateTime.UtcNow - context.IssuedUtc <= validateInterval) return;
                var manager = context.OwinContext.GetUserManager<TManager>();
                var userId = context.Identity.FindFirst(ClaimTypes.NameIdentifier);
                var stamp = context.Identity.FindFirst(UserManager<TUser>.SecurityStampClaimType);
                var user = userId == null ? null : await manager.FindByIdAsync(userId.Value);
                if (user != null && stamp != null && user.SecurityStamp == stamp.Value)
                    context.ReplaceIdentity(await regenerateIdentity(manager, user));
                else
                    context.RejectIdentity();
            };
        }
    }
}

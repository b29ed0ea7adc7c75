// Stand-in of the product backend's storage: one SQLite file (sqlite-net) holding the tokens,
// anonymous installs, accounts, credits, Facebook test users and every record the app posts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using SQLite;

namespace Backend
{
    public class AppToken
    {
        [PrimaryKey] public string Token { get; set; }
        public string ClientId { get; set; }
        public DateTime Expires { get; set; }
    }

    public class AnonUser
    {
        [PrimaryKey, AutoIncrement] public long Id { get; set; }
        public int UserId { get; set; }
        public string Culture { get; set; }
        public string Device { get; set; }
        public string SourcePath { get; set; }
        public DateTime Created { get; set; }
    }

    public class User
    {
        [PrimaryKey, AutoIncrement] public int UserId { get; set; }
        [Indexed(Unique = true)] public string Email { get; set; }
        public string PasswordHash { get; set; }
        public long FbId { get; set; }
        public string GoogleId { get; set; }
        public string AnonUserId { get; set; }
        public string Token { get; set; }
        public DateTime TokenExpires { get; set; }
        public int Roles { get; set; }
        public DateTime SubEndDate { get; set; }
        public int SubSource { get; set; }
        public int SubType { get; set; }
        public int SubStatus { get; set; }
        public bool AppReviewClicked { get; set; }
    }

    public class Credit
    {
        [PrimaryKey, AutoIncrement] public int Id { get; set; }
        public int UserId { get; set; }
        public int Type { get; set; }
        public int Count { get; set; }
    }

    /// <summary>A Facebook test user: the Graph stand-in resolves its access token to this profile.</summary>
    public class FbUser
    {
        [PrimaryKey, AutoIncrement] public long Id { get; set; }
        [Indexed(Unique = true)] public string AccessToken { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>What the app posts to be kept: logs, errors, surveys, feedback, invites, purchases...</summary>
    public class Record
    {
        [PrimaryKey, AutoIncrement] public int Id { get; set; }
        [Indexed] public string Kind { get; set; }
        public string UserId { get; set; }
        public string AnonUserId { get; set; }
        public string Body { get; set; }
        public DateTime Time { get; set; }
    }

    public class Store
    {
        public const long FirstAnonId = 100000;
        readonly SQLiteConnection db;

        public Store(string path)
        {
            db = new SQLiteConnection(path);
            db.CreateTable<AppToken>();
            db.CreateTable<AnonUser>();
            db.CreateTable<User>();
            db.CreateTable<Credit>();
            db.CreateTable<FbUser>();
            db.CreateTable<Record>();
        }

        public T Do<T>(Func<SQLiteConnection, T> f)
        {
            lock (db) return f(db);
        }

        public void Add(string kind, string userId, string anonUserId, string body)
        {
            Do(c => c.Insert(new Record { Kind = kind, UserId = userId, AnonUserId = anonUserId, Body = body, Time = DateTime.UtcNow }));
        }

        public List<Record> Records(string kind)
        {
            return Do(c => c.Table<Record>().Where(r => r.Kind == kind).ToList());
        }

        public string NewAppToken(string clientId)
        {
            var t = new AppToken { Token = NewSecret(), ClientId = clientId, Expires = DateTime.UtcNow.AddMinutes(10) };
            Do(c => c.Insert(t));
            return t.Token;
        }

        public bool AppTokenValid(string token)
        {
            var now = DateTime.UtcNow;
            return Do(c => c.Table<AppToken>().Where(t => t.Token == token && t.Expires > now).Count()) == 1;
        }

        public string NewAnonUser(int userId, string culture, string device, string sourcePath)
        {
            var a = new AnonUser { UserId = userId, Culture = culture, Device = device, SourcePath = sourcePath, Created = DateTime.UtcNow };
            Do(c => c.Insert(a));
            return (FirstAnonId + a.Id).ToString();
        }

        public User UserById(int id)
        {
            return Do(c => c.Find<User>(id));
        }

        public User UserByEmail(string email)
        {
            var e = (email ?? "").Trim().ToLowerInvariant();
            return Do(c => c.Table<User>().Where(u => u.Email == e).FirstOrDefault());
        }

        public User UserByGoogle(string googleId)
        {
            return Do(c => c.Table<User>().Where(u => u.GoogleId == googleId).FirstOrDefault());
        }

        public User UserByFb(long fbId)
        {
            return Do(c => c.Table<User>().Where(u => u.FbId == fbId).FirstOrDefault());
        }

        public User NewUser(string email, string password, string anonUserId)
        {
            var u = new User { Email = email.Trim().ToLowerInvariant(), AnonUserId = anonUserId ?? "" };
            if (password != null) u.PasswordHash = Hash(password);
            Do(c => c.Insert(u));
            return u;
        }

        /// <summary>
        /// The account subscribeAppsAnonymous makes once the store has validated an anonymous purchase, which the
        /// billing stand-in never does: only a test's own call makes one. Its email is the install's "ANONID@syvilin".
        /// </summary>
        public User NewAnonymousSubscriber(string anonUserId)
        {
            var u = new User { Email = anonUserId + "@syvilin", AnonUserId = anonUserId, Roles = (int)(ZalleTo.UserRoles.StepByStep | ZalleTo.UserRoles.Paid),
                SubSource = (int)ZalleTo.SubscriptionSources.GooglePlay, SubStatus = (int)ZalleTo.SubscriptionStatus.Active, SubEndDate = DateTime.UtcNow.AddMonths(1) };
            Do(c => c.Insert(u));
            NewSession(u);
            return u;
        }

        public void Save(User u)
        {
            Do(c => c.Update(u));
        }

        /// <summary>Starts a session: the user's token is what the app sends back in its "tok" header.</summary>
        public void NewSession(User u)
        {
            u.Token = NewSecret();
            u.TokenExpires = DateTime.UtcNow.AddDays(30);
            Save(u);
        }

        public int Credits(int userId, int type)
        {
            return Do(c => c.Table<Credit>().Where(x => x.UserId == userId && x.Type == type).ToList()).Sum(x => x.Count);
        }

        public void AddCredits(int userId, int type, int count)
        {
            Do(c => c.Insert(new Credit { UserId = userId, Type = type, Count = count }));
        }

        public FbUser NewFbUser(string email, string firstName, string lastName)
        {
            var f = new FbUser { AccessToken = NewSecret(), Email = email, FirstName = firstName, LastName = lastName };
            Do(c => c.Insert(f));
            return f;
        }

        public FbUser FbUserById(long id)
        {
            return Do(c => c.Find<FbUser>(id));
        }

        public FbUser FbUserByToken(string token)
        {
            return Do(c => c.Table<FbUser>().Where(f => f.AccessToken == token).FirstOrDefault());
        }

        public static string Hash(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToHexString(salt) + ":" + Convert.ToHexString(Pbkdf2(password, salt));
        }

        public static bool Verify(string password, string hash)
        {
            if (string.IsNullOrEmpty(hash) || password == null) return false;
            var parts = hash.Split(':');
            return CryptographicOperations.FixedTimeEquals(Pbkdf2(password, Convert.FromHexString(parts[0])), Convert.FromHexString(parts[1]));
        }

        static byte[] Pbkdf2(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
        }

        static string NewSecret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        }
    }
}

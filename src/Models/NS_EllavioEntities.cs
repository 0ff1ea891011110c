namespace tormeRia.Models
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.ModelConfiguration.Conventions;
    using System.Data.SQLite;
    using System.Data.SQLite.EF6;

    /// <summary>
    /// The CP's database (connection string NS_EllavioEntities). The schema comes from App_Data/schema.sql.
    /// </summary>
    public class NS_EllavioEntities : DbContext
    {
        static NS_EllavioEntities()
        {
            // With no initializer, EF never creates, checks or migrates the database.
            // App_Data/schema.sql must be kept in step with this model by hand.
            Database.SetInitializer<NS_EllavioEntities>(null);
        }

        public NS_EllavioEntities()
            : base("name=NS_EllavioEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names are the class names as they stand, for example admin rather than admins.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // The AdminLinks join table must have columns named exactly AdminID and LinkID.
            modelBuilder.Entity<admin>().HasMany(a => a.Links).WithMany(l => l.admin)
                .Map(m => m.ToTable("AdminLinks").MapLeftKey("AdminID").MapRightKey("LinkID"));
            // Each relationship names its foreign key property, so EF maps it to that column
            // instead of adding a column of its own. All of these relationships are optional, so a
            // null key is allowed.
            modelBuilder.Entity<authers>().HasOptional(a => a.admin).WithMany(a => a.authers).HasForeignKey(a => a.inserted_user_id);
            // WithMany() takes no argument because AspNetUsers has no collection leading back to
            // authers.
            modelBuilder.Entity<authers>().HasOptional(a => a.AspNetUsers).WithMany().HasForeignKey(a => a.AspNetUserId);
            modelBuilder.Entity<authers>().HasOptional(a => a.country).WithMany(c => c.authers).HasForeignKey(a => a.country_id);
            modelBuilder.Entity<authers>().HasMany(a => a.Messages).WithOptional(m => m.authers).HasForeignKey(m => m.auther_id);
            modelBuilder.Entity<authers>().HasMany(a => a.Orders).WithOptional().HasForeignKey(o => o.auther_id);
            modelBuilder.Entity<authers>().HasMany(a => a.BillingAddress).WithOptional(b => b.authers).HasForeignKey(b => b.auther_id);
            modelBuilder.Entity<authers>().HasMany(a => a.Invoices).WithOptional(i => i.authers).HasForeignKey(i => i.auther_id);
            modelBuilder.Entity<authers>().HasMany(a => a.ShippingAddress).WithOptional().HasForeignKey(s => s.auther_id);
            modelBuilder.Entity<bookOld>().HasOptional(b => b.admin).WithMany(a => a.bookOld).HasForeignKey(b => b.inserted_user);
            modelBuilder.Entity<BookTotalForPeriod>().HasOptional(b => b.Periods).WithMany().HasForeignKey(b => b.period_id);
            modelBuilder.Entity<Invoices>().HasOptional(i => i.Periods).WithMany().HasForeignKey(i => i.period);
            modelBuilder.Entity<Earnings>().HasOptional(e => e.scheme_1).WithMany().HasForeignKey(e => e.id_scheme_1);
            modelBuilder.Entity<Earnings>().HasOptional(e => e.scheme_2).WithMany().HasForeignKey(e => e.id_scheme_2);
        }

        public virtual DbSet<admin> admin { get; set; }
        public virtual DbSet<authers> authers { get; set; }
        public virtual DbSet<book> book { get; set; }
        public virtual DbSet<Orders> Orders { get; set; }
        public virtual DbSet<Temp_Orders> Temp_Orders { get; set; }
        public virtual DbSet<BookTotalForPeriod> BookTotalForPeriod { get; set; }
        public virtual DbSet<Periods> Periods { get; set; }
        public virtual DbSet<Earnings> Earnings { get; set; }
        public virtual DbSet<scheme_1> scheme_1 { get; set; }
        public virtual DbSet<scheme_2> scheme_2 { get; set; }
        public virtual DbSet<Notifications> Notifications { get; set; }
        public virtual DbSet<Messages> Messages { get; set; }
        public virtual DbSet<FAQs> FAQs { get; set; }
        public virtual DbSet<Logs> Logs { get; set; }
        public virtual DbSet<Links> Links { get; set; }
        public virtual DbSet<settings> settings { get; set; }
        public virtual DbSet<EmailTemplate> EmailTemplate { get; set; }
        public virtual DbSet<Slider> Slider { get; set; }
        public virtual DbSet<Subscribe> Subscribe { get; set; }
        public virtual DbSet<Invoices> Invoices { get; set; }
        public virtual DbSet<cronLog> cronLog { get; set; }
        public virtual DbSet<country> country { get; set; }
        public virtual DbSet<BillingAddress> BillingAddress { get; set; }
        public virtual DbSet<ShippingAddress> ShippingAddress { get; set; }
        public virtual DbSet<AspNetUsers> AspNetUsers { get; set; }
    }

    /// <summary>
    /// EF6 over SQLite: the provider that Web.config names, found for every connection of this assembly's contexts.
    /// </summary>
    public class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            // This invariant name must match the providerName of the connection string, or EF
            // finds no provider for it.
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite.EF6", (System.Data.Entity.Core.Common.DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices)));
            // SQLite and entity connections get their factories directly. Only other connection
            // types go through DbProviderFactories and its registrations.
            SetProviderFactoryResolver(new FactoryResolver());
            // This runs once, when EF loads this configuration and before any context opens a
            // connection, so the SQLite connections EF opens afterwards have CHARINDEX.
            SQLiteFunction.RegisterFunction(typeof(CharIndex));
        }

        /// <summary>
        /// The provider turns string.Contains into CHARINDEX(needle, text) > 0. The CP's searches pass q = ""
        /// to list everything, so an empty needle is found at 1, as a LIKE '%%' match would be.
        /// </summary>
        [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class CharIndex : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                // A NULL on either side gives NULL, so "CHARINDEX(...) > 0" is not true and that
                // row drops out of the search.
                if (args[0] is System.DBNull || args[1] is System.DBNull) return System.DBNull.Value;
                // The result is 1-based and case-sensitive. For example, needle "b" in "abc" gives
                // 2, a missing needle gives 0, and an empty needle gives 1.
                return args[1].ToString().IndexOf(args[0].ToString(), System.StringComparison.Ordinal) + 1;
            }
        }

        private class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection) return SQLiteProviderFactory.Instance;
                if (connection is EntityConnection) return EntityProviderFactory.Instance;
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }
}

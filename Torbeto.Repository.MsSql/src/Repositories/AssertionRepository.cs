/*
 * Reads and writes assertions through the shared TorbetoContext, maps rows to AssertionView
 * together with their type name, and adds any missing audit-field links for an assertion. Each
 * read builds one LINQ to Entities query and runs it with ToList or FirstOrDefault. Each write
 * sets the entity state by hand and calls SaveChanges at once, so every write method commits on
 * its own.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain;
using Torbeto.Domain.Assertions;
using Torbeto.Domain.AuditFields;
using System.Linq.Expressions;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class AssertionRepository : Repository<Assertion>, IAssertionRepository
    {
        public AssertionRepository(TorbetoContext context) : base(context)
        {
        }

        public TorbetoContext TorbetoContext
        {
            get { return Context as TorbetoContext; }
        }

        public List<AssertionView> GetAssertionsView()
        {
            // A left join through into and DefaultIfEmpty, so an assertion whose AssrTypeId
            // matches no type still appears, with AssrTypeDescription left null.
            var assertions = from c in TorbetoContext.Assertions
                             join t in TorbetoContext.AssertionTypes on c.AssrTypeId equals t.Id into t1
                             from t2 in t1.DefaultIfEmpty()
                             select new AssertionView
                                        {
                                            Id = c.Id,
                                            Description = c.Description,
                                            MtdReference = c.MtdReference,
                                            AssrTypeId = c.AssrTypeId,
                                            AssrTypeDescription = t2.Name
                                        };
            
            return assertions.ToList();
        }

        public AssertionView GetAssertionView(int assertionId)
        {
            var assertions = from c in TorbetoContext.Assertions
                             join t in TorbetoContext.AssertionTypes on c.AssrTypeId equals t.Id into t1
                             from t2 in t1.DefaultIfEmpty()
                             where c.Id == assertionId
                             select new AssertionView
                             {
                                 Id = c.Id,
                                 Description = c.Description,
                                 MtdReference = c.MtdReference,
                                 AssrTypeId = c.AssrTypeId,
                                 AssrTypeDescription = t2.Name
                             };

            // Returns null when no assertion has that Id.
            return assertions.FirstOrDefault();
        }

        public void SaveAssertion(Assertion ass)
        {
            // An Id with a value is treated as an existing row and updated, while a null Id
            // inserts a new row.
            TorbetoContext.Entry(ass).State = ass.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
            TorbetoContext.SaveChanges();
        }

        /// <summary>
        /// adds missing audit field assertions
        /// </summary>
        public void UpdateAdtFldAssertions(int assertionId)
        {
            // Every audit field id is loaded here, and each one that has no link row for this
            // assertion gets one below.
            var adtFields = (from s in TorbetoContext.AdtFields select new { AdtFieldId = (int?)s.Id }).ToList();
            
            var adtFieldAssertions = from s in TorbetoContext.AdtFldAssertions
                                     where s.AssertionId == assertionId
                                     select new {s.AdtFieldId, s.AssertionId};

            // The dictionary is keyed by AdtFieldId, and ToDictionary throws if the assertion has
            // two link rows for the same field.
            var dicAdtFieldAssertions = adtFieldAssertions.ToDictionary(s => s.AdtFieldId);

            // For example, fields 1, 2 and 3 with existing links for 1 and 3 add a single row, for
            // field 2, and all new rows are written by one SaveChanges.
            foreach (var fld in adtFields.Where(s => !dicAdtFieldAssertions.ContainsKey(s.AdtFieldId.Value)))
            {
                var missingAdtFieldAssertions = new AdtFldAssertion
                    {
                        AdtFieldId = fld.AdtFieldId.Value,
                        AssertionId = assertionId
                    };
                TorbetoContext.Entry(missingAdtFieldAssertions).State = System.Data.Entity.EntityState.Added;
            }

            TorbetoContext.SaveChanges();
        }
        
        public void DeleteAssertion(int assertionId)
        {
            // A stub holding only the key is attached and removed, so the delete runs without
            // first loading the row. Attach throws if the context already tracks an entity with
            // that key.
            var assertion = new Assertion {Id = assertionId};
            TorbetoContext.Assertions.Attach(assertion);
            TorbetoContext.Assertions.Remove(assertion);
            TorbetoContext.SaveChanges();
        }
    }
}

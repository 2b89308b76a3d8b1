/*
 * Lists, fetches, saves and deletes assertion types through the shared TorbetoContext, using the
 * same entity-state pattern as the assertion repository.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain;
using Torbeto.Domain.Assertions;
using System.Linq.Expressions;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class AssertionTypeRepository : Repository<AssertionType>, IAssertionTypeRepository
    {
        public AssertionTypeRepository(TorbetoContext context) : base(context)
        {
        }

        public TorbetoContext TorbetoContext
        {
            get { return Context as TorbetoContext; }
        }

        public List<AssertionType> GetAssertionTypes()
        {
            // The query runs once here, and the second ToList only copies the list that is already
            // loaded.
            var assertionTypes = (from c in TorbetoContext.AssertionTypes
                                  select c).ToList();
            return assertionTypes.ToList();
        }

        public AssertionType GetAssertionType(int id)
        {
            var q = from c in TorbetoContext.AssertionTypes
                    where c.Id == id
                    select c;


            // Returns null when no type has that Id.
            return q.FirstOrDefault();
        }

        public void SaveAssertionType(AssertionType ass)
        {
            // A null Id adds a row and any other Id updates one. Only the tracking state is set
            // here, so nothing reaches the database until SaveChanges runs on the same context.
            TorbetoContext.Entry(ass).State = ass.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
        }

        public void DeleteAssertionType(int AssertionTypeId)
        {
            var assertionType = new AssertionType {Id = AssertionTypeId};
            TorbetoContext.AssertionTypes.Attach(assertionType);
            TorbetoContext.AssertionTypes.Remove(assertionType);
            TorbetoContext.SaveChanges();
        }
    }
}

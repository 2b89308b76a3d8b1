/*
 * Generic contract for any reference-type entity: get by int id, list all, filter or pick one with
 * an expression predicate, and add or remove one entity or a range.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Torbeto.Domain
{
    public interface IRepository<TEntity> where TEntity : class
    {
        TEntity Get(int id);
        IEnumerable<TEntity> GetAll();
        IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> predicate);
        TEntity SingleOrDefault(Expression<Func<TEntity, bool>> predicate);
        void Add(TEntity entity);
        void AddRange(IEnumerable<TEntity> entities);
        void Remove(TEntity entity);
        void RemoveRange(IEnumerable<TEntity> entities);
    }
}

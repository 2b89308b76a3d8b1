/*
 * Provides number and string extension helpers and tree utilities over items linked by Id and
 * ParentId. GetFlNo and GetSort build dotted keys by recursing up to the root through a parent
 * lookup; FillChildNodes and CollectToggleFilter gather node ids for expanded views; SumChilds
 * totals a value over a subtree. The DebitCredit helpers convert between signed decimals and
 * debit/credit pairs. The recursive helpers stop at fixed depths, 7 for keys and 20 for trees, so
 * a cyclic parent chain ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain.Types;
using Torbeto.Domain.Documents;
using Torbeto.Domain.BlnProfit;

namespace Torbeto.Domain
{
    public static class DomainHelpers
    {
        public static bool IsBetween(this double numberToCheck, double bottom, double top)
        { 
            return (numberToCheck >= bottom && numberToCheck <= top);
        }

        public static bool IsBetween(this int numberToCheck, double bottom, double top)
        {
            return ((double)numberToCheck).IsBetween(bottom, top);
        }

        public static decimal Rnd2(this decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        public static decimal Abs(this decimal value)
        {
            return Math.Abs(value);
        }
        
        public static decimal Sign(this decimal value, bool debit)
        {
            return debit ? value : -value;
        }

        /// <summary>
        /// Serves as a divisor guard: 0 becomes 1, and any other value is returned unchanged.
        /// </summary>
        public static decimal ZrTo1(this decimal value)
        {
            return value == decimal.Zero ? decimal.One : value;
        }

        public static bool HasValue(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static string Args(this string format, params object[] args)
        {
            return string.Format(format, args);            
        }

        public static string Arguments(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// A null string throws; "abcdef" truncated to 3 gives "abc".
        /// </summary>
        public static string Truncate(this string str, int lenght)
        {
            return str.Length <= lenght ? str : str.Remove(lenght);
        }

        /// <summary>
        /// Prefixes the parent's full number, so root A and child 1 give A.1. A parent id missing
        /// from the dictionary ends the chain there; beyond seven levels an error marker is
        /// appended and recursion stops.
        /// </summary>
        public static string GetFlNo(this IReqursiveNo item, Dictionary<int, IReqursiveNo> dicChildParent, int check = 0)
        {
            string result = item.No.ToString();

            check++;
            if (check > 7)
            {  //Opsss čia kokia nors klaida
                result += "....InfiniteError";
                return result;
            }

            if (item.ParentId.HasValue && dicChildParent.ContainsKey(item.ParentId.Value))
            {
                result = dicChildParent[item.ParentId.Value].GetFlNo(dicChildParent, check) + "." + result;
            }
            return result;
        }

        /// <summary>
        /// Walks up while each parent is in expandedParents, returning true at a root and false at
        /// the first parent that is not expanded. Depth over 20 returns true. Every visited
        /// ParentId must be a key of dicItems, or the lookup throws.
        /// </summary>
        private static bool IsAllParentNodesExpanded<T>(int id, Dictionary<int, T> dicItems, HashSet<int> expandedParents, int deep = 0) where T: IParent
        {
            deep++;
            if (deep > 20) return true;

            if (dicItems[id].ParentId.HasValue && expandedParents.Contains(dicItems[id].ParentId.Value))
            {
                return IsAllParentNodesExpanded(dicItems[id].ParentId.Value, dicItems, expandedParents, deep);
            }
            return dicItems[id].ParentId.HasValue ? false : true;
        }

        /// <summary>
        /// Adds every descendant id of parentId, but not parentId itself. The child map is built
        /// once on the first call and passed down; depth over 20 stops the walk.
        /// </summary>
        public static void FillChildNodes(this HashSet<int> childNodes, int parentId, List<IParent> allNodes, Dictionary<int, List<IParent>> parentChilds = null, int deep = 0)
        {
            deep++;
            if (deep > 20) return;
            if (parentChilds == null)
            {
                parentChilds = allNodes.Where(s => s.ParentId.HasValue).GroupBy(s => s.ParentId.Value).ToDictionary(s => s.Key, s => s.ToList());
            }
            if (parentChilds.ContainsKey(parentId))
            {
                foreach (var parent in parentChilds[parentId])
                {
                    childNodes.Add(parent.Id.Value);
                    FillChildNodes(childNodes, parent.Id.Value, allNodes, parentChilds, deep);
                }
            }
        }

        /// <summary>
        /// Fills r with all roots and with each added node plus its direct children. A requested
        /// node is added only if it is a root or all its ancestors are requested; expandAll adds
        /// every node that has a parent. Example: root 1, child 2 and grandchild 3: nodeIds [2]
        /// shows only 1, while [1, 2] shows 1, 2 and 3.
        /// </summary>
        public static void CollectToggleFilter<T>(this HashSet<int> r, bool expandAll, List<int> nodeIds, List<T> allItems) where T: IParent
        {
            var hsAddedNodeIds = new HashSet<int>();
            var dicAllNodes = allItems.ToDictionary(s => s.Id.Value);

            // Removes unknown ids from the caller's list in place, so the list is changed on
            // return; ToDictionary throws on duplicate Ids.
            nodeIds.RemoveAll(s => !dicAllNodes.ContainsKey(s)); //assure that removed nodes does not appear
            var parentChilds = allItems.Where(s => s.ParentId.HasValue).GroupBy(s => s.ParentId.Value).ToDictionary(s => s.Key, s => s.ToList()); //parent childs, grouped

            
            HashSet<int> hsExpandedNodeIds = new HashSet<int>(nodeIds);

            if (expandAll) 
            {
                foreach (var dataItem in allItems.Where(s=> s.ParentId.HasValue)) //all nodes that has parents
                {
                    hsAddedNodeIds.Add(dataItem.Id.Value); //add all nodes that has parent
                }
            }
            foreach (var nodeId in nodeIds.Where(s=> !dicAllNodes[s].ParentId.HasValue || IsAllParentNodesExpanded(s, dicAllNodes, hsExpandedNodeIds, 0))) //expanded nodes without parents or nodes with expanded parents
            {
                hsAddedNodeIds.Add(nodeId);
            }
            foreach (var expandedNodeId in hsAddedNodeIds) //collect all expanded nodes
            {
                r.Add(expandedNodeId);
                if (parentChilds.ContainsKey(expandedNodeId))
                {
                    foreach (var child in parentChilds[expandedNodeId])
                    {
                        r.Add(child.Id.Value); 
                    }
                }
            }

            foreach (var rootDataItem in allItems.Where(s => !s.ParentId.HasValue)) //all root nodes should be displayed
            {
                r.Add(rootDataItem.Id.Value);
            }
            

        }

        /// <summary>
        /// Applies action to the item and adds every descendant's result using DebitCredit's +
        /// operator. A branch deeper than 20 levels returns a fixed DebitCredit with Debit
        /// -3333333333 in place of its sum.
        /// </summary>
        public static DebitCredit SumChilds<T>(this T item, Dictionary<int, List<T>> dicChilds ,Func<T, DebitCredit> action, int level = 0) where T: IParent, IsDebit
        {
            DebitCredit result = action(item);

            level ++;
            if (level > 20)
            {
                return new DebitCredit() { Debit = -3333333333 };
            }

            DebitCredit r = result;
            if (dicChilds.ContainsKey(item.Id.Value))
            {
                DebitCredit u = new DebitCredit();
                foreach (T child in dicChilds[item.Id.Value])
                {
                    u += child.SumChilds(dicChilds, action, level);
                }
                r += u;
            }

            return r;
        }

        /// <summary>
        /// The same walk over decimals: a node worth 10 with children worth 2 and 3 returns 15;
        /// past 20 levels a branch returns -3333333333.
        /// </summary>
        public static decimal SumChilds<T>(this T item, Dictionary<int, List<T>> dicChilds, Func<T, decimal> action, int level = 0) where T : IParent, IsDebit
        {
            decimal result = action(item);

            level++;
            if (level > 20)
            {
                return -3333333333;
            }

            decimal r = result;
            if (dicChilds.ContainsKey(item.Id.Value))
            {
                decimal u = 0;
                foreach (var child in dicChilds[item.Id.Value])
                {
                    u += child.SumChilds(dicChilds, action, level);
                }
                r += u;
            }

            return r;
        }
                     
        /// <summary>
        /// Null gives 0. The remainder is negated when it is on the debit side and negated again
        /// for Property, so a debit Remainder of 100 gives -100, or 100 for Property.
        /// </summary>
        public static decimal ToViewValue(this   DebitCredit value, Torbeto.Domain.Types.BlnPrfType type)
        {
            decimal result = 0;
            if (value == null) return result;
            result = value.Remainder;
            if (value.IsRemainderDebit) result = -result;
            if (type == Types.BlnPrfType.Property)
            {
                result = -result;
            }
            return result;
        }

        /// <summary>
        /// Null counts as 0 and goes to Debit; a negative value goes to Credit as its magnitude, so
        /// -50 gives Credit 50.
        /// </summary>
        public static DebitCredit ToDC(this decimal? value) 
        {
            decimal v = value.GetValueOrDefault();
            if (v < 0)
                return new DebitCredit() { Credit = -v };
            else
                return new DebitCredit() { Debit = v };
        }

        /// <summary>
        /// Null items add nothing; an empty sequence gives a zero pair.
        /// </summary>
        public static DebitCredit Sum(this IEnumerable<DebitCredit> items)
        {
            DebitCredit result = new DebitCredit();
            foreach (var item in items)
            {
                result.Debit = result.Debit + (item != null ? item.Debit : 0);
                result.Credit = result.Credit + (item != null ? item.Credit : 0);
            }
               
            return result;
        }

        /// <summary>
        /// Puts the whole value, with its sign kept, on the chosen side; null becomes 0.
        /// </summary>
        public static DebitCredit ToDC(this decimal? value, bool debit)
        {
            decimal v = value.GetValueOrDefault();
            if (debit )
                return new DebitCredit() { Debit = v };
            else
                return new DebitCredit() { Credit = v };
        }

        /// <summary>
        /// Works like GetFlNo but pads each No to four digits, so 12 becomes 0012 and keys at the
        /// same depth sort by number as text.
        /// </summary>
        public static string GetSort(this IReqursiveNo item, Dictionary<int, IReqursiveNo> dicChildParent, int check = 0)
        {
            string result = item.No.ToString().PadLeft(4, '0');

            check++;
            if (check > 7)
            {  //Opsss čia kokia nors klaida
                result += "....InfiniteError";
                return result;
            }

            if (item.ParentId.HasValue && dicChildParent.ContainsKey(item.ParentId.Value))
            {
                result = dicChildParent[item.ParentId.Value].GetSort(dicChildParent, check) + "." + result;
            }
            return result;
        }

        /// <summary>
        /// Prefixes each child's part with 0 or 2 from its SortType and appends .1 only on the
        /// outermost call. Example: parent 3 gives 0003.1; its child 12 gives 0003.00012.1 when
        /// SortType is true and 0003.20012.1 when false, so in ordinal order the first sorts before
        /// the parent and the second after it.
        /// </summary>
        public static string GetSort(this IReqursiveSortType item, Dictionary<int, IReqursiveSortType> dicChildParent, int check = 0)
        {
            string result = item.No.ToString().PadLeft(4, '0');

            check++;
            if (check > 7)
            {  //Opsss čia kokia nors klaida
                result += "....InfiniteError";
                return result;
            }

            if (item.ParentId.HasValue && dicChildParent.ContainsKey(item.ParentId.Value))
            {
                string zz = item.SortType ? "0" : "2";
                result = dicChildParent[item.ParentId.Value].GetSort(dicChildParent, check) + "." + zz + result;
            }
            if (check == 1)
            {
                return result + ".1";
            }
            return result;
        }
    }
}

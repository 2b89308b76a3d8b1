/*
 * Serves script calls that work on the cell attributes kept for a page in the session. One call
 * returns a cell's attributes in client form, and the other recalculates values for a cell and the
 * cells linked to it. Both calls first resolve a CellsContext from the page key and the session.
 * Recalculation either covers every cell that has a call function or follows RelatedFields
 * recursively. The instance's functionNames list marks the first cell in a request that uses each
 * function through IsFirstCall.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using LantaVio;

namespace Torbeto.Service
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.Web.Script.Services.GenerateScriptType(typeof(CellAttributes))]
    [System.Web.Script.Services.GenerateScriptType(typeof(CellValue))]
    public class CellService : System.Web.Services.WebService
    {
        /// <summary>
        /// Replaced with a new list on each getRelatedCellsValues call. refreshAll and
        /// getRelatedFieldsValues read and extend it within that request, so they depend on that
        /// reset happening first.
        /// </summary>
        List<string> functionNames;

        [System.Web.Script.Services.ScriptMethod()]
        [WebMethod(EnableSession = true)]
        public CellAttributes getCellAttributes(string PageCellsKey, int index)
        {
            CellsContext cc = CellsContext.getInstance(PageCellsKey, Session);
            return cc.GetCellAttributes(index).getWebClientAtributes();
        }


        [System.Web.Script.Services.ScriptMethod()]
        [WebMethod(EnableSession = true)]
        public List<CellValue> getRelatedCellsValues(string PageCellsKey, int index)
        {
            CellsContext cc = CellsContext.getInstance(PageCellsKey, Session);

            List<CellValue> valuesList = new List<CellValue>();
            try
            {
                // list of function names will contain all required external fields, that way we can avoid duplicate calls to same function
                functionNames = new List<string>();
                
                CellAttributes ca = cc.GetCellAttributes(index);

                // RefreshAll on the starting cell switches from following its related fields to
                // recalculating every cell that has a call function.
                if (ca.RefreshAll)
                {
                    valuesList = refreshAll(cc, index, valuesList);
                }
                else
                {
                    valuesList = getRelatedFieldsValues(cc, index, valuesList, 0);
                }

                return valuesList;
            }
            catch (Exception ex)
            {
                // Every failure, including the circular relation error, is rethrown as a plain
                // Exception whose message includes the inner exception's full text.
                throw new Exception("Related fields load error:" + ex);
            }
        }

        /// <summary>
        /// The starting cell is calculated first so that its value leads the list, and the loop
        /// then skips it by key. A cell with an empty CallFunction is never calculated here. Cells
        /// whose calculation returns null add nothing to the list.
        /// </summary>
        private List<CellValue> refreshAll(CellsContext cc, int cellIndex, List<CellValue> valuesList) 
        {

            CellAttributes ca = cc.GetCellAttributes(cellIndex);

            if (!string.IsNullOrEmpty(ca.CallFunction))
            {
                // IsFirstCall is true only for the first cell in this request that uses a given
                // function name. It is reset to false after the calculation, so the flag never
                // outlives a single call.
                if (!functionNames.Contains(ca.CallFunction))
                {
                    functionNames.Add(ca.CallFunction);
                    ca.IsFirstCall = true;
                }
                string value = ca.GetCalculatedValue();
                if (value != null) valuesList.Add(new CellValue { Cell = cellIndex, Value = value });
                ca.IsFirstCall = false;
            }


            foreach (KeyValuePair<int, CellAttributes> _item in cc.CellsAttributes)
            {
                if (!string.IsNullOrEmpty(_item.Value.CallFunction)  && _item.Key != cellIndex)
                {
                    if (!functionNames.Contains(_item.Value.CallFunction))
                    {
                        functionNames.Add(_item.Value.CallFunction);
                        _item.Value.IsFirstCall = true;
                    }
                    string value = _item.Value.GetCalculatedValue();
                    if (value != null) valuesList.Add(new CellValue { Cell = _item.Key, Value = value });
                    _item.Value.IsFirstCall = false;
                }
            }
            return valuesList;
        }

        /// <summary>
        /// Depth-first walk from a cell through its RelatedFields, appending each calculated value
        /// to the same list. Example: A relates to B and C, and both relate to D. D is then
        /// calculated twice, but IsFirstCall is set only on the first visit because its function
        /// name is already listed on the second.
        /// </summary>
        private List<CellValue> getRelatedFieldsValues(CellsContext cc, int cellIndex, List<CellValue> valuesList, int level)
        {

            // level counts the nesting depth along the current path, so reaching 2000 nested calls
            // is treated as a cycle.
            level++;
            // if circular fields relation was created
            if (level == 2000)
            {
                throw new Exception("Circular fields relation");
            }


            

            CellAttributes ca = cc.GetCellAttributes(cellIndex);



            // if field is already updated, stop processing
            if (ca.IsFieldUpdated) return valuesList;

            // Runs before the CallFunction check, so an empty or null function name is also
            // recorded.
            if (!functionNames.Contains(ca.CallFunction))
            {
                functionNames.Add(ca.CallFunction);
                ca.IsFirstCall = true;
            }

            // Set before the calculation and the recursion, so a path that leads back to this cell
            // stops at the IsFieldUpdated check above.
            ca.IsFieldUpdated = true;
            try
            {

            //CallFunction stored procedure can return more than one value, so it is runned here, before relatedfields loop
            if (!String.IsNullOrEmpty(ca.CallFunction))
            {
                string value = ca.GetCalculatedValue();
                // if value will be returned (it can be that calculation results are not valid) update value
                if (value != null) valuesList.Add(new CellValue { Cell = cellIndex, Value = value });
            }

 
            if (ca.RelatedFields != null)
            {
                // foreach existing related cell update related values
                foreach (int relFieldIndex in ca.RelatedFields.indexes)
                {
                    valuesList = getRelatedFieldsValues(cc, relFieldIndex, valuesList, level);
                }
            }


            }
            finally
            {
                // Cleared in finally, even when a nested call throws, so the cell can be
                // recalculated when another branch or a later request reaches it.
                ca.IsFieldUpdated = false;
                ca.IsFirstCall = false;
            }

            return valuesList;
        }
    }
}

/*
 * Serves the browser client's JSON calls for an audit file: users and navigation documents,
 * assertions and assertion types, questionnaire documents and questions, substantive evaluations,
 * significance-level groups, balance/profit lines, and file settings with their encrypted licence.
 * Most methods open a unit of work from GetUnitOfWork, read domain rows through its repositories,
 * copy them into view objects, and then either return them or pass them to WriteJSON. Saves of
 * numbered tree rows (questionnaire documents and questions, evaluations, significance groups,
 * profit lines) first load the sibling rows. They then let ShiftNumbers work out which numbers
 * move, and write the returned list in order between StartTran and CommitTran. The evaluation,
 * significance-level and profit-report reads run domain calculators over the loaded rows before
 * mapping them. The only state kept between calls on one instance is the SelectService field,
 * which turns codes into text.
 */
using Torbeto.Domain.BlnProfit;
using Torbeto.Domain.SgnLvlGroup;
using Torbeto.Domain.Types;
using Torbeto.Repository.MsSql.Repositories;
using EvvaLia.Assertion;
using EvvaLia.BlnProfit;
using EvvaLia.Common;
using EvvaLia.Documents;
using EvvaLia.FileSettings;
using EvvaLia.Questionaries;
using EvvaLia.SgnDstEvaluations;
using EvvaLia.SgnLvlGroup;
using LantaVio;
using static LantaVio.DbServer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Services;
using System.Web.Services;
using Torbeto.Domain;

namespace Torbeto.Service.Common
{
    /// <summary>
    /// ASMX endpoint set for the browser client. Methods that return void write their JSON to the
    /// response themselves through WriteJSON. Methods that return object leave serialization to the
    /// ScriptMethod JSON formatter. Every method logs the exception before rethrowing it, so the
    /// client still sees the failure.
    /// </summary>
    public class CommonService : TorbetoService
    {

        /// <summary>
        /// One shared select-list provider per service instance. It turns stored codes into display
        /// text in the questionnaire list.
        /// </summary>
        private SelectService ss = new SelectService();

        /// <summary>
        /// Returns the classification entries for one code directly from the static
        /// ClassificationRepository, without opening a unit of work. The code argument is passed
        /// through unchanged, and the result goes back through the ScriptMethod JSON formatter.
        /// Because UseHttpGet is false, the client has to call it with POST.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetClassifications(int code)
        {
            try
            {
                // No mapping into a view type happens here, so the client receives the objects in
                // the shape GetAll returns them.
                var list = ClassificationRepository.GetAll(code);

                return list;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        
        #region Users

        /// <summary>
        /// Lists the active users for the client and marks the one who is logged in. It answers GET
        /// requests and hands the list to WriteJSON rather than returning it.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetUsersInfo()
        {
            try
            {
                List<FileUserInfoView> list = new List<FileUserInfoView>();
                // The login name is read once, before the query. Below it is compared with each
                // user's Id using C# string equality, which is ordinal and case-sensitive, so
                // "ABC" and "abc" do not match.
                string currentUser = Main.UserName;
                // The unit of work is disposed when the using block ends, which is before
                // WriteJSON runs, so the response is built from the finished in-memory list.
                using (var db = GetUnitOfWork())
                {
                    // Only active users are listed, ordered by the order of their role.
                    var users = db.Users.GetAll().Where(x => x.IsActive).OrderBy(s => s.UserRole.Order).ToList();
                    foreach (var user in users)
                    {
                        // Each view gets the user Id as Login and the description of the user's
                        // role, read through UserRole as in the sort above. When no user is
                        // active, the loop adds nothing and an empty list is passed to WriteJSON.
                        list.Add(new FileUserInfoView
                        {
                            Login = user.Id,
                            UserFllName = user.FllName,
                            RoleDescription = user.UserRole.Description,
                            IsCurrentUser = currentUser == user.Id
                        });
                    }
                }
                // The list is complete before this call, so an exception in the query or the loop
                // skips it and nothing is written for the request.
                WriteJSON(list);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region Documents

        /// <summary>
        /// Builds the navigation list for the current user. It holds one fixed content-page entry,
        /// then the documents that GetUserDocuments returns, each with a URL that carries its Id.
        /// It answers GET and hands the result to WriteJSON.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetUserDocumentsInfo()
        {
            try
            {
                // The content entry is added before any query. It stays first even when the user
                // has no documents, and it is the only entry without an Id.
                List<DocumentInfoView> list = new List<DocumentInfoView>();

                //add content page
                list.Add(new DocumentInfoView
                {
                    DocCode = "   ",
                    Description = "Turinys",
                    Url = "Content.aspx",
                });

                using (var db = GetUnitOfWork())
                {
                    // GetUserDocuments decides which documents belong to the user. This method
                    // only orders them and builds their URLs.
                    var documents = db.Documents.GetUserDocuments();
                    // LINQ OrderBy is a stable sort, so documents that share a Sort value keep the
                    // order in which the repository returned them.
                    foreach (var doc in documents.OrderBy(s => s.Sort))
                    {
                        // A form name that already contains "DocumentId" is used unchanged. Every
                        // other one gets "&DocumentId=" and the Id appended, e.g.
                        // "Form.aspx?Mode=1" with Id 7 becomes "Form.aspx?Mode=1&DocumentId=7".
                        // The Contains check is ordinal and case-sensitive, and a null
                        // WebFrmFlName makes it throw.
                        list.Add(new DocumentInfoView
                        {
                            Id = doc.Id,
                            DocCode = doc.DocCode,
                            Description = doc.Description,
                            Url = doc.WebFrmFlName.Contains("DocumentId") ? doc.WebFrmFlName : string.Format("{0}&DocumentId={1}", doc.WebFrmFlName, doc.Id)
                        });
                    }
                }
                WriteJSON(list);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #region Assertions

        /// <summary>
        /// Returns every assertion with its type's description already joined in, for the assertion
        /// list. It answers GET and hands the list to WriteJSON.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetAssertionsList()
        {
            try
            {
                var astList = new List<AssertionInfoView>();

                using (var db = GetUnitOfWork())
                {
                    // GetAssertionsView already supplies AssrTypeDescription, so no separate query
                    // for assertion types is needed here. The list keeps the order in which the
                    // repository returns it.
                    var astrList = db.Assertions.GetAssertionsView();
                    foreach (var assr in astrList)
                    {
                        astList.Add(new AssertionInfoView
                        {
                            AssrId = assr.Id,
                            AssrDescription = assr.Description,
                            AssrMtdReference = assr.MtdReference,
                            AssrTypeId = assr.AssrTypeId,
                            AssrTypeDescr = assr.AssrTypeDescription
                        });
                    }
                }

                // The whole list is built before this call, so a failure inside the loop means
                // nothing is written.
                WriteJSON(astList);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one assertion for the edit form. If GetAssertionView yields null for an unknown
        /// id, reading assr.Id below throws, and the error is logged and rethrown.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetAssertion(int id)
        {
            try
            {
                // The null start value is replaced inside the using block whenever no exception
                // occurs, so a normal return carries a filled view.
                AssertionInfoView assrInfo = null;

                using (var db = GetUnitOfWork())
                {
                    var assr = db.Assertions.GetAssertionView(id);

                    assrInfo = new AssertionInfoView
                    {
                        AssrId = assr.Id,
                        AssrDescription = assr.Description,
                        AssrMtdReference = assr.MtdReference,
                        AssrTypeId = assr.AssrTypeId,
                        AssrTypeDescr = assr.AssrTypeDescription
                    };
                }

                return assrInfo;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves an assertion sent from the edit form, then refreshes its links, both in one unit
        /// of work. Only Id, description, method reference and type id are copied, so the
        /// AssrTypeDescr sent by the client is not used.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveAssertion(AssertionInfoView item)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    // Whether this row is inserted or updated is left to SaveAssertion. The Id
                    // from the client is passed as it came.
                    var assr = new Domain.Assertions.Assertion
                    {
                        Id = item.AssrId,
                        Description = item.AssrDescription,
                        MtdReference = item.AssrMtdReference,
                        AssrTypeId = item.AssrTypeId
                    };

                    db.Assertions.SaveAssertion(assr);

                    // Assertion links are updated after the save because they need the Id. For a
                    // new assertion this relies on SaveAssertion setting assr.Id, since .Value
                    // throws on null.
                    db.Assertions.UpdateAdtFldAssertions(assr.Id.Value);

                    // Complete is reached only when both repository calls above have returned, so
                    // an exception in either one skips it.
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes an assertion by id. Only the id reaches the repository, so any handling of rows
        /// that point to this assertion happens in DeleteAssertion or in the database.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteAssertion(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.Assertions.DeleteAssertion(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #region Assertions Types

        /// <summary>
        /// Returns every assertion type for the type list, as JSON passed to WriteJSON on a GET
        /// request.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetAssertionTypesList()
        {
            try
            {
                var astList = new List<AssertionTypeInfoView>();

                using (var db = GetUnitOfWork())
                {
                    // Each type's Id is sent as AssrTypeId, the same name the assertion views use
                    // for their type reference, so the client can match the two.
                    var astrTypeList = db.AssertionTypes.GetAssertionTypes();
                    foreach (var astrType in astrTypeList)
                    {
                        astList.Add(new AssertionTypeInfoView
                        {
                            AssrTypeId = astrType.Id,
                            Name = astrType.Name,
                            Description = astrType.Description
                        });
                    }
                }

                WriteJSON(astList);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one assertion type for the edit form. A null result from GetAssertionType makes
        /// the mapping below throw, and that error is logged and rethrown.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetAssertionType(int id)
        {
            try
            {
                AssertionTypeInfoView assrInfo = null;

                using (var db = GetUnitOfWork())
                {
                    var assr = db.AssertionTypes.GetAssertionType(id);

                    assrInfo = new AssertionTypeInfoView
                    {
                        AssrTypeId = assr.Id,
                        Name = assr.Name,
                        Description = assr.Description
                    };
                }

                return assrInfo;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves an assertion type. Unlike SaveAssertion there is no follow-up link update, so one
        /// repository call and Complete do all the work.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveAssertionType(AssertionTypeInfoView item)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    var assr = new Domain.Assertions.AssertionType
                    {
                        Id = item.AssrTypeId,
                        Name = item.Name,
                        Description = item.Description
                    };

                    db.AssertionTypes.SaveAssertionType(assr);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes an assertion type by id. What happens to assertions of that type is decided by
        /// DeleteAssertionType or the database.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteAssertionType(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.AssertionTypes.DeleteAssertionType(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #region Questionaries

        #region Document Groups

        /// <summary>
        /// Returns the document groups as a flat list that carries ParentId, so the tree is built
        /// on the client. It answers GET and hands the list to WriteJSON.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetDocGroupsList()
        {
            try
            {
                var docGroups = new List<DocGroupView>();

                using (var db = GetUnitOfWork())
                {
                    var dcsList = db.Documents.GetDocGroupsView();
                    foreach (var dcs in dcsList)
                    {
                        // FlDescription joins the full number and the description with " - ", e.g.
                        // FlNo "2.1" and Description "Cash" give "2.1 - Cash". String
                        // concatenation treats null as empty, so a missing FlNo gives " - Cash".
                        docGroups.Add(new DocGroupView
                        {
                            Id = dcs.Id,
                            ParentId = dcs.ParentId,
                            No = dcs.No,
                            FlNo = dcs.FlNo,
                            Description = dcs.Description,
                            FlDescription = dcs.FlNo + " - " + dcs.Description
                        });
                    }
                }

                WriteJSON(docGroups);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region Documents

        /// <summary>
        /// Returns all questionnaire documents for the list view. The Estimation and RiskEstimation
        /// flags sent here are the same ones GetQstQuestionsList checks to decide which columns it
        /// calculates.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GetQstDocumentsList()
        {
            try
            {
                var qstDocumentIfoList = new List<QstDocumentInfoView>();

                using (var db = GetUnitOfWork())
                {
                    var docsList = db.QstDocuments.GetQstDocuments();
                    foreach (var doc in docsList)
                    {
                        // The domain property FllNo is sent under the view name FlNo. It is the
                        // same value under a different name.
                        qstDocumentIfoList.Add(new QstDocumentInfoView
                        {
                            DocId = doc.Id,
                            DocNo = doc.DocNo,
                            FlNo = doc.FllNo,
                            DocName = doc.DocName,
                            Estimation = doc.Estimation,
                            Memorandum = doc.Memorandum,
                            RiskEstimation = doc.RiskEstimation,
                            OvrEstimation = doc.OvrEstimation,
                            DocGroupId = doc.DocGroupId
                        });
                    }
                }

                WriteJSON(qstDocumentIfoList);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one questionnaire document for the edit form, in the shape SaveQstDocument accepts
        /// back. A null result from GetQstDocument makes the mapping throw.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetQstDocument(int id)
        {
            try
            {
                QstDocumentEditView qstDoc = null;

                using (var db = GetUnitOfWork())
                {
                    var doc = db.QstDocuments.GetQstDocument(id);

                    qstDoc = new QstDocumentEditView
                    {
                        DocId = doc.Id,
                        DocNo = doc.DocNo,
                        DocName = doc.DocName,
                        DocGroupId = doc.DocGroupId,
                        Estimation = doc.Estimation,
                        Memorandum = doc.Memorandum,
                        RiskEstimation = doc.RiskEstimation,
                        OvrEstimation = doc.OvrEstimation,
                        FlNo = doc.FllNo
                    };
                }

                return qstDoc;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the header data of an ordinary document. It reads db.Documents rather than the
        /// questionnaire repository. Conclusion, comment and the three RsrRmr fields are passed
        /// through as stored.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetDocumentInfo(int id)
        {
            try
            {
                DocumentInfoView qstDoc;

                using (var db = GetUnitOfWork())
                {
                    var doc = db.Documents.GetDocumentInfo(id);

                    // DocCode is built from the group number, a dot and the document number, e.g.
                    // FllGroupNo "3" and DocNo 4 give "3.4". GetUserDocumentsInfo instead sends
                    // the stored DocCode.
                    qstDoc = new DocumentInfoView
                    {
                        Id = doc.Id,
                        DocCode = doc.FllGroupNo + "." + doc.DocNo.ToString(),
                        Description = doc.Description,
                        Conclusion = doc.Conclusion,
                        Comment = doc.Comment,
                        RsrRmrAdtConclusion = doc.RsrRmrAdtConclusion,
                        RsrRmrAdtReport = doc.RsrRmrAdtReport,
                        RsrRmrLtrDirection = doc.RsrRmrLtrDirection
                    };
                }

                return qstDoc;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Makes room for currentItem's number among its siblings (same ParentId). It does this by
        /// bumping the contiguous run of numbers that starts at the clash. It returns the items to
        /// save, in save order.
        /// </summary>
        public List<T> ShiftNumbers<T>(T currentItem, List<T> allItems) where T : Domain.Common.IShiftableNumber
        {
            // A clash is another sibling that already holds currentItem.No. The Id check keeps an
            // item that is re-saved unchanged from colliding with itself.
            var first = allItems.FirstOrDefault(s => s.ParentId == currentItem.ParentId && s.No == currentItem.No && s.Id != currentItem.Id);

            // With a clash, this list collects the bumped siblings, and currentItem is appended
            // last in both cases. The method writes nothing and has no WebMethod attribute, so
            // ASMX does not expose it to the client; the save methods below persist what it
            // returns.
            List<T> newOrderedItems = new List<T>();
            // With no clash, only currentItem is returned and no sibling is touched.
            if (first != null)
            {
                // This is materialized before first.No is changed, so first (whose No equals
                // currentItem.No, not greater) is never in this list.
                var items = allItems.Where(s => s.ParentId == currentItem.ParentId && s.No > currentItem.No).OrderBy(s => s.No).ToList();

                // start holds the number most recently taken. After the next line it is first's
                // new number, and the loop compares each later sibling with it.
                int start = first.No;
                // Example: siblings numbered 1, 2, 3, 5 and currentItem saved as 2. The old 2
                // becomes 3 here. Then 3 becomes 4 in the loop, and 5 stays because the run breaks
                // at the gap.
                first.No = ++start;

                // Inside this branch first is the earliest item added, so after the reverse it is
                // the last sibling written before currentItem.
                newOrderedItems.Add(first);

                // items is sorted ascending, so the loop meets the run in the order 3, 4, 5 and
                // can stop at the first gap without scanning the rest.
                foreach (var item in items)
                {
                    // Only an item sitting exactly on the number just taken is pushed up. The
                    // first gap ends the shift, so numbers past the gap keep their value.
                    if (start == item.No)
                    {
                        // Copying into current changes only this item's No, and start then follows
                        // it so the next sibling is compared with the number just taken. The
                        // filter above does not exclude currentItem's Id. If the stored copy of
                        // the edited item lies inside the run, it is bumped and saved too, and the
                        // later save of currentItem writes its new number over it.
                        int current = item.No;
                        item.No = ++current;
                        start = item.No;

                        newOrderedItems.Add(item);

                        continue;
                    }

                    // A sibling whose number is above start ends the loop. Because items is
                    // sorted, no later sibling could continue the run. A duplicate number, such as
                    // a second 3 after start moved to 4, also ends it.
                    break;
                }
                // Reversing puts the highest bumped number first. In the example the save order is
                // 3→4, then 2→3, then currentItem at 2, so each write moves into a number the
                // previous write has just freed.
                newOrderedItems.Reverse();
            }

            //current items
            newOrderedItems.Add(currentItem);

            // The callers write these items in list order, so that order is what keeps the numbers
            // from colliding during the writes.
            return newOrderedItems;
        }

        /// <summary>
        /// Saves a questionnaire document and renumbers the siblings it would collide with. The
        /// using block sits outside the try, so db is still open in the catch where the transaction
        /// is rolled back.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveQstDocument(QstDocumentEditView item)
        {
            using (var db = GetUnitOfWork())
            {
                try
                {
                    // The document is built as a QstDocumentView so it can go through
                    // ShiftNumbers, and that type decides which of its stored fields back No and
                    // ParentId. FllNo is not copied from the edit view.
                    var doc = new Domain.Questionaries.QstDocumentView
                    {
                        Id = item.DocId,
                        DocNo = item.DocNo,
                        DocName = item.DocName,
                        DocGroupId = item.DocGroupId,
                        Memorandum = item.Memorandum,
                        Estimation = item.Estimation,
                        RiskEstimation = item.RiskEstimation,
                        OvrEstimation = item.OvrEstimation
                    };

                    // Every questionnaire document is loaded, not only one group. ShiftNumbers
                    // itself narrows them to the siblings of doc.
                    var allItems = db.QstDocuments.GetAllDocuments();
                    var stuckDocs = ShiftNumbers(doc, allItems);

                    // The renumbered siblings and the edited document are written in one
                    // transaction. On failure the catch block rolls it back, so no half-shifted
                    // numbering is left behind.
                    db.StartTran();
                    // Saves follow ShiftNumbers' order: the highest bumped sibling first and the
                    // edited document last.
                    foreach (var stuckDoc in stuckDocs)
                        db.QstDocuments.SaveQstDocument(stuckDoc);

                    // Complete runs while the transaction is still open, before CommitTran.
                    db.Complete();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    db.RollBack();
                    _Log.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes a questionnaire document by id, with no renumbering. ShiftNumbers only moves
        /// numbers up, so the gap left here is not closed by later saves either.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteQstDocument(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.QstDocuments.DeleteQstDocument(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region Questions
        /// <summary>
        /// Returns the visible questions of one document, with display text and calculated columns.
        /// parentIds and expandAll go only to GetQstQuestions, which picks the rows. The estimation
        /// and impact calculations take just documentId, so their results do not depend on what is
        /// expanded.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetQstQuestionsList(int documentId, int[] parentIds, bool expandAll)
        {
            try
            {
                var qstQuestionList = new List<QstQuestionJSView>();

                using (var db = GetUnitOfWork())
                {
                    // If the document lookup yields null, reading its flags below throws.
                    var qstDocumnet = db.QstDocuments.GetQstDocument(documentId);

                    Dictionary<int, Domain.Questionaries.QstEstimation> calculatedEstimations = null;
                    Dictionary<int, Domain.Questionaries.TotalUnitedImpact> calculatedImpacts = null;
                    // Estimations and impacts are calculated only when the document's flag is set.
                    // Each dictionary stays null otherwise, and the matching columns below stay
                    // empty.
                    if (qstDocumnet.Estimation.HasValue && qstDocumnet.Estimation.Value)
                    {
                        // A null flag counts the same as false, so only an explicit true starts a
                        // calculation.
                        calculatedEstimations = db.QstQuestions.CalculateEstimations(documentId);
                    }

                    if (qstDocumnet.RiskEstimation.HasValue && qstDocumnet.RiskEstimation.Value)
                    {
                        calculatedImpacts = db.QstQuestions.CalculateUnitedImpact(documentId);
                    }

                    // Every document is indexed so related-document names resolve without a query
                    // per question.
                    var documentsInUse = db.Documents.GetAllDocuments().ToDictionary(s => s.Id);

                    // The rows come back in the order the repository chooses. No sorting is done
                    // in this method.
                    var questionList = db.QstQuestions.GetQstQuestions(documentId, parentIds, expandAll);
                    foreach (var quest in questionList)
                    {
                        // RelatedDocumentName joins DocCode and Description with " - ", e.g. "4.2
                        // - Sales", when the related id is set and found in documentsInUse. An
                        // unset or unknown id gives an empty string rather than null.
                        QstQuestionJSView qstInfo = new QstQuestionJSView
                        {
                            Id = quest.Id,
                            ParentId = quest.ParentId,
                            DocumentId = quest.DocumentId,
                            No = quest.No,
                            Question = quest.Question,
                            MtdReference = quest.MtdReference,
                            Group = quest.Group,
                            Answer = quest.Answer,
                            Comment = quest.Comment,
                            Memorandum = quest.Memorandum,
                            RelatedDocumentName = quest.RelatedDocumentId.HasValue && documentsInUse.ContainsKey(quest.RelatedDocumentId.Value) ? documentsInUse[quest.RelatedDocumentId.Value].DocCode + " - " + documentsInUse[quest.RelatedDocumentId.Value].Description : string.Empty
                        };
                        if (calculatedImpacts != null)
                        {
                            // Each GetText call asks ss for the YesNo list again, once per field
                            // and question, and translates the stored code to its display text.
                            qstInfo.RskIsFctEstimated = SelectHelper.GetText(ss.getList(SelectTables.YesNo), quest.RskIsFctEstimated);
                            // The assertion description already comes filled on the question row.
                            // Only the yes/no fields need translating.
                            qstInfo.RskAssertionDescr = quest.RskAssertionDescr;
                            qstInfo.RskIsSpreadDescr = SelectHelper.GetText(ss.getList(SelectTables.YesNo), quest.RskIsSpread);
                            qstInfo.RskProbability = quest.RskProbability;
                            qstInfo.RskInfluence = quest.RskInfluence;
                            // Every returned question must have an entry in calculatedImpacts, or
                            // the indexer throws. Group rows show no own impact, only the total.
                            qstInfo.UnitedImpact = quest.Group ? null : calculatedImpacts[quest.Id.Value].UnitedImpact;
                            // The total is read for group and leaf rows alike, so a group row
                            // shows its total while its own impact stays null.
                            qstInfo.TotalUnitedImpact = calculatedImpacts[quest.Id.Value].TotalImpact;
                        }

                        // Group rows show the calculated estimation as a number. Leaf rows show
                        // the text that the estimation code maps to in the select list.
                        if (calculatedEstimations != null)
                            qstInfo.Estimation = quest.Group ? FormatStrings.ToNumber(calculatedEstimations[quest.Id.Value].ClcEstimation) : SelectHelper.GetText(ss.getList(SelectTables.CstBsnInfo), FormatStrings.ToNumber(calculatedEstimations[quest.Id.Value].Estimation));
                        // FllNo and the base fields are set whatever the document's flags are, so
                        // a document with both flags off still gets full question rows.
                        qstInfo.FllNo = quest.FllNo;
                        qstQuestionList.Add(qstInfo);
                    }
                }

                // The list goes back through the ScriptMethod formatter, unlike the GET list
                // methods above, which write their own JSON.
                return qstQuestionList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one question for the edit form with its stored codes, not the translated text the
        /// list shows. RskIsFctEstimated, RskIsSpread and Estimation are sent as stored, and
        /// RskAssertionId is sent instead of the assertion description.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetQstQuestion(int id)
        {
            try
            {
                QstQuestionItemJSView qstInfo = null;

                using (var db = GetUnitOfWork())
                {
                    // A null result from GetQstQuestion makes the mapping below throw, which is
                    // logged and rethrown.
                    var quest = db.QstQuestions.GetQstQuestion(id);

                    qstInfo = new QstQuestionItemJSView
                    {
                        Id = quest.Id,
                        ParentId = quest.ParentId,
                        DocumentId = quest.DocumentId,
                        No = quest.No,
                        Question = quest.Question,
                        MtdReference = quest.MtdReference,
                        Group = quest.Group,
                        Answer = quest.Answer,
                        Estimation = quest.Estimation,
                        Memorandum = quest.Memorandum,
                        RskIsFctEstimated = quest.RskIsFctEstimated,
                        RskAssertionId = quest.RskAssertionId,
                        RskIsSpread = quest.RskIsSpread,
                        RskProbability = quest.RskProbability,
                        RskInfluence = quest.RskInfluence,
                        FllNo = quest.FllNo
                    };
                }

                return qstInfo;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves the structural fields of a question and shifts any clashing sibling numbers. The
        /// writes run in one transaction, and db is opened outside the try.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveQstQuestion(QstQuestionItemJSView item)
        {
            using (var db = GetUnitOfWork())
            {
                try
                {
                    // Only the fields listed here are set on the saved object. Answer, Comment,
                    // Estimation and the risk values other than RskAssertionId are left out of it.
                    var quest = new Domain.Questionaries.QstQuestionItemView
                    {
                        Id = item.Id,
                        ParentId = item.ParentId,
                        DocumentId = item.DocumentId,
                        No = item.No,
                        Question = item.Question,
                        MtdReference = item.MtdReference,
                        Group = item.Group,
                        Memorandum = item.Memorandum,
                        RskAssertionId = item.RskAssertionId,
                        FllNo = item.FllNo
                    };

                    // Root questions (no ParentId) are looked up by document. If DocumentId is
                    // absent, -10000 is passed in its place. Child questions are looked up by
                    // ParentId with the document filter null. This list is what ShiftNumbers
                    // searches for a numbering clash.
                    var allItems = db.QstQuestions.GetQstQuestions(item.ParentId.HasValue ? null : (int?)(item.DocumentId ?? -10000), item.ParentId);
                    // The result holds the bumped siblings, highest new number first, then the
                    // question itself.
                    var stuckItems = ShiftNumbers(quest, allItems);
                    db.StartTran();
                    foreach (var stuckItem in stuckItems)
                        db.QstQuestions.SaveQstQuestion(stuckItem);
                    // Complete is called before CommitTran, while the transaction is still open.
                    db.Complete();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    _Log.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes a question by id. Sibling numbers are not changed, so a gap remains where the
        /// question stood.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteQstQuestion(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.QstQuestions.DeleteQstQuestion(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #endregion

        #region Settings

        /// <summary>
        /// Returns the single calculation-settings record. It is a POST method that still writes
        /// its answer through WriteJSON instead of returning it. Every field is copied one to one,
        /// including the several BlnProfit ids and the balance values.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void GetCalculationSettings()
        {
            try
            {
                CalculationSettingsJSView settings = null;
                using (var db = GetUnitOfWork())
                {
                    // GetSettings returns one object, not a list. A null result would make the
                    // mapping below throw.
                    var st = db.CalculationSettings.GetSettings();

                    settings = new CalculationSettingsJSView
                    {
                        Id = st.Id,
                        SrcUserId = st.SrcUserId,
                        SrcImpDtTime = st.SrcImpDtTime,
                        SrcExpDtTime = st.SrcExpDtTime,
                        SgnLvlIntPrmErrRate = st.SgnLvlIntPrmErrRate,
                        SgnLvlIntMinPrmErrRate = st.SgnLvlIntMinPrmErrRate,
                        SgnLvlFnlPrmErrRate = st.SgnLvlFnlPrmErrRate,
                        SgnLvlFnlMinPrmErrRate = st.SgnLvlFnlMinPrmErrRate,
                        SlsIncBlnProfitId = st.SlsIncBlnProfitId,
                        SlsCstBlnProfitId = st.SlsCstBlnProfitId,
                        SlsExpBlnProfitId = st.SlsExpBlnProfitId,
                        AdmExpBlnProfitId = st.AdmExpBlnProfitId,
                        OthActBlnProfitId = st.OthActBlnProfitId,
                        FnsInvActBlnProfitId = st.FnsInvActBlnProfitId,
                        SclScrPblAccountId = st.SclScrPblAccountId,
                        SclScrIntBalance = st.SclScrIntBalance,
                        SclScrEndBalance = st.SclScrEndBalance
                    };
                }

                // The view is built fully before this call, so a failure during mapping writes
                // nothing.
                WriteJSON(settings);


            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the file settings for the settings form. The licence number and dates are
        /// included only when they agree with the stored encrypted licence.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void GetFileSettings()
        {
            try
            {
                FileSettingsEditView settings = null;
                using (var db = GetUnitOfWork())
                {
                    var st = db.FileSettings.GetFileSettingsView();

                    // Dates are formatted with "d", the short date pattern of the current culture,
                    // and a null date stays null through ?. The comparison below formats the
                    // licence dates the same way.
                    settings = new FileSettingsEditView
                    {
                        Id = st.Id,
                        FileName = st.FileName,
                        AuditCompanyCode = st.AdtCmpCode,
                        AuditCompany = st.AdtCmpName,
                        AuditYear = st.Year,
                        MainTask = st.Task,
                        FileNumber = st.FileNo,
                        FileStatus = st.Status,
                        LicenceNo = st.LicenceNo,
                        DateOfIssue = st.DateOfIssue?.ToString("d"),
                        ValidUntil = st.ValidUntil?.ToString("d"),
                        Licence = st.Licence
                    };

                    // Licence number and dates are shown only when the stored encrypted licence
                    // decrypts and matches them. In every other case they are cleared before
                    // sending.
                    if (!string.IsNullOrWhiteSpace(settings.Licence))
                    {
                        try
                        {
                            // Errors from decryption or from JSON parsing are caught by the inner
                            // catch. A damaged licence therefore clears the fields instead of
                            // failing the request.
                            string json = Domain.Cryptography.CryptographyService.Decrypt(settings.Licence);
                            var fileLicence = JsonConvert.DeserializeObject<Domain.Cryptography.FileLicenceView>(json);
                            // The dates are compared as "d" strings in the current culture on both
                            // sides. Time of day is ignored, and both sides must be formatted the
                            // same way.
                            if (fileLicence == null 
                                || settings.LicenceNo != fileLicence.LicenseNo 
                                || settings.DateOfIssue != fileLicence.DateOfIssue.ToString("d")
                                || settings.ValidUntil != fileLicence.ValidUntil.ToString("d"))
                            {
                                // A null deserialization result, a different number, or a
                                // different date all end here.
                                settings.LicenceNo = null;
                                settings.DateOfIssue = null;
                                settings.ValidUntil = null;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from Decrypt or DeserializeObject lands here, and the
                            // three fields are cleared as in the mismatch case.
                            settings.LicenceNo = null;
                            settings.DateOfIssue = null;
                            settings.ValidUntil = null;
                        }
                    }
                    else
                    {
                        // With no stored licence there is nothing to check against, so the three
                        // fields are cleared here too.
                        settings.LicenceNo = null;
                        settings.DateOfIssue = null;
                        settings.ValidUntil = null;
                    }
                }

                // The encrypted Licence string itself stays in the view on every path. Only the
                // number and the dates are cleared.
                WriteJSON(settings);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves the editable file settings. Of the licence fields only LicenceNo is copied, and
        /// the encrypted licence and its dates are written only by DecryptAndSaveFileSettings. A
        /// number changed here can therefore stop matching the licence, and GetFileSettings then
        /// clears it.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveFileSettings(FileSettingsEditView item)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    var fileSettings = new Domain.FileSettings.FileSettings
                    {
                        Id = item.Id,
                        FileName = item.FileName,
                        AdtCmpCode = item.AuditCompanyCode,
                        AdtCmpName = item.AuditCompany,
                        Year = item.AuditYear,
                        Task = item.MainTask,
                        FileNo = item.FileNumber,
                        Status = item.FileStatus,
                        LicenceNo = item.LicenceNo
                    };
                    // Complete follows the single repository call, so there is no separate
                    // transaction here.
                    db.FileSettings.SaveFileSettings(fileSettings);
                    
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Accepts an encrypted licence payload, reads its contents, and stores both the payload
        /// and the decoded fields. GetFileSettings later decrypts the stored payload again and
        /// checks it against the stored number and dates, so both are written here from the same
        /// licence.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DecryptAndSaveFileSettings(string payload)
        {
            try
            {
                // Decrypting first means a payload that cannot be read throws before anything is
                // written.
                string json = Domain.Cryptography.CryptographyService.Decrypt(payload);
                // If the JSON is the literal null, licence is null, and the first property read
                // below throws before anything is saved.
                var licence = JsonConvert.DeserializeObject<Domain.Cryptography.FileLicenceView>(json);
                using (var db = GetUnitOfWork())
                {
                    // Year takes only the year part of AdtYear. The object passed to
                    // SaveFileLicence has only the licence, company and year fields set, not the
                    // editable settings such as FileName.
                    db.FileSettings.SaveFileLicence(new Domain.FileSettings.FileSettings
                    {
                        Licence = payload,
                        LicenceNo = licence.LicenseNo,
                        DateOfIssue = licence.DateOfIssue,
                        ValidUntil = licence.ValidUntil,
                        AdtCmpCode = licence.AdtCmpCode,
                        AdtCmpName = licence.AdtCmpName,
                        ClnCmpName = licence.ClientCompanyName,
                        Year = licence.AdtYear.Year
                    });

                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Answers the client's licence check with the value HasMenuAccess returns when passed
        /// false. No decryption happens in this method, unlike GetFileSettings.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void HasActiveFileLicence()
        {
            try
            {
                bool hasLicence = false;
                using (var db = GetUnitOfWork())
                {
                    // The result is written as a bare JSON boolean.
                    hasLicence = db.FileSettings.HasMenuAccess(false);
                }

                // hasLicence stays false unless HasMenuAccess returns true, and an exception from
                // that call skips this write.
                WriteJSON(hasLicence);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #region Substatntive Evaluation

        #region SubstantiveEvaluations
        /// <summary>
        /// Returns the visible substantive evaluations with calculated values, lookup texts,
        /// assertion and document details, and row spans for the client's table.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnDstEvaluationsList(int[] parentIds, bool expandAll)
        {
            try
            {
                var substantiveEvaluationsList = new List<SgnDstEvaluationJSView>();

                using (var db = GetUnitOfWork())
                {
                    // The lookups are keyed by Id.Value. Every document and assertion returned
                    // must have an Id, and duplicates make ToDictionary throw.
                    var docs = db.QstDocuments.GetQstDocuments().ToDictionary(s => s.Id.Value);
                    var asrs = db.Assertions.GetAssertionsView().ToDictionary(s => s.Id.Value);

                    // This same items list goes to the calculator and is then mapped, so the
                    // mapping reads the values the calculator has just set.
                    var items = db.SgnDstEvaluations.GetSgnDstEvaluations(parentIds, expandAll);

                    // The calculator fills calculated values into the loaded items, so it must run
                    // before they are mapped below.
                    var calcultedResultedItems = new Domain.SgnDstValuation.SgnDstValuationCalculator();
                    calcultedResultedItems.CaclulateSgnDstValuations(items, db.QstQuestions, db.QstDocuments);

                    foreach (var evaluation in items)
                    {
                        // Each level code is turned into text by ClassificationRepository.Get
                        // under the matching enum code. If Get yields null for a code, reading
                        // Description throws.
                        SgnDstEvaluationJSView evalationInfo = new SgnDstEvaluationJSView
                        {
                            Id = evaluation.Id,
                            ParentId = evaluation.ParentId,
                            No = evaluation.No,
                            Name = evaluation.Name,
                            Description = evaluation.Description,
                            HdrDescription = evaluation.HdrDescription,
                            RskLvlEstimated = evaluation.RskLvlEstimated,
                            InbRskLevelText = ClassificationRepository.Get(evaluation.InbRskLevel, EnumCode.RiskLevel).Description,
                            InbRskLevelCalculated = evaluation.InbRskLevelCalculated,
                            CntRskLevelText = ClassificationRepository.Get(evaluation.CntRskLevel, EnumCode.RiskLevel).Description,
                            UnitedRskLevelText = ClassificationRepository.Get(evaluation.UnitedRskLevel, EnumCode.UnitedRisk).Description,
                            InbConclusion = evaluation.InbConclusion
                        };

                        // An evaluation whose assertion or document is not in the lookup keeps
                        // these fields empty instead of failing.
                        if (evaluation.AssertionId.HasValue && asrs.ContainsKey(evaluation.AssertionId.Value))
                        {
                            var asert = asrs[evaluation.AssertionId.Value];
                            evalationInfo.AssertionId = evaluation.AssertionId;
                            evalationInfo.AssertionDescription = asert.Description;
                            evalationInfo.AssertionTypeId = asert.AssrTypeId;
                            evalationInfo.AssertionTypeDescr = asert.AssrTypeDescription;
                        }

                        if (evaluation.DocumentId.HasValue && docs.ContainsKey(evaluation.DocumentId.Value))
                        {
                            var doc = docs[evaluation.DocumentId.Value];
                            evalationInfo.DocumentId = evaluation.DocumentId.Value;
                            evalationInfo.DocFllNo = doc.FllNo;
                            evalationInfo.DocConclusion = doc.Conclusion;
                        }
                        // Group is set after the optional lookups, so it is present whatever those
                        // lookups found.
                        evalationInfo.Group = evaluation.Group;

                        // Only a set estimation group is looked up. Without one, both group fields
                        // stay empty.
                        if (evaluation.EstimationGroupId.HasValue)
                        {
                            evalationInfo.EstimationGroupId = evaluation.EstimationGroupId;
                            evalationInfo.EstimationGroupName = ClassificationRepository.Get(evaluation.EstimationGroupId.Value, EnumCode.SgnDstRskEstimationGroup).Description;
                        }

                        // IsTotalEstimation and FllNo are copied for every row, whether or not the
                        // lookups above found anything.
                        evalationInfo.IsTotalEstimation = evaluation.IsTotalEstimation;
                        evalationInfo.FllNo = evaluation.FllNo;

                        substantiveEvaluationsList.Add(evalationInfo);
                    }

                    // For estimation groups 2 and 3, rows of one parent that share an assertion
                    // type are merged into one cell. The first such row in list order gets the row
                    // count as its span, e.g. three rows of one type → span 3 on the first.
                    var ra = substantiveEvaluationsList.Where(s => s.EstimationGroupId == 2 && s.AssertionTypeId != null).ToList();
                    // Grouping by ParentId first keeps rows with the same assertion type under
                    // different parents apart. Rows other than the first of each group keep the
                    // default span value.
                    foreach (var assGroup in ra.GroupBy(s => s.ParentId))
                    {
                        foreach (var item in assGroup.GroupBy(s => s.AssertionTypeId))
                        {
                            // GroupBy keeps source order inside each group, so First() is the
                            // earliest such row in the list built above.
                            item.First().AssTypeRowSpan = item.Count();
                        }
                    }

                    // Group 3 is handled in its own pass, so rows of groups 2 and 3 never share a
                    // span, even under one parent with one assertion type.
                    var rb = substantiveEvaluationsList.Where(s => s.EstimationGroupId == 3 && s.AssertionTypeId != null).ToList();
                    foreach (var assGroup in rb.GroupBy(s => s.ParentId))
                    {
                        foreach (var item in assGroup.GroupBy(s => s.AssertionTypeId))
                        {
                            item.First().AssTypeRowSpan = item.Count();
                        }
                    }
                }

                return substantiveEvaluationsList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region SubstantiveEvaluationsQuestions
        /// <summary>
        /// Returns the questions linked to substantive evaluations, with no calculation. parentIds,
        /// expandAll and sgnDstEvaluationId go straight to the repository, which picks the rows. A
        /// null sgnDstEvaluationId is passed on as null.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnDstEvaluationsQuestions(int[] parentIds, bool expandAll, int? sgnDstEvaluationId)
        {
            try
            {
                var substantiveEvaluationsList = new List<SgnDstEvaluationQuestionJSView>();

                using (var db = GetUnitOfWork())
                {
                    var items = db.SgnDstEvaluations.GetSgnDstEvaluationsQuestions(parentIds, expandAll, sgnDstEvaluationId);

                    foreach (var evaluation in items)
                    {
                        // Rows are copied field for field, and SgnDstEvlId ties each question to
                        // its evaluation.
                        SgnDstEvaluationQuestionJSView evalationInfo = new SgnDstEvaluationQuestionJSView
                        {
                            Id = evaluation.Id,
                            ParentId = evaluation.ParentId,
                            No = evaluation.No,
                            Description = evaluation.Description,
                            Group = evaluation.Group,
                            InbConclusion = evaluation.InbConclusion,
                            Comment = evaluation.Comment,
                            SgnDstEvlId = evaluation.SgnDstEvlId,
                            FllNo = evaluation.FllNo
                        };

                        substantiveEvaluationsList.Add(evalationInfo);
                    }
                }

                return substantiveEvaluationsList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        #endregion

        #region TotalSubstantiveEvaluations
        /// <summary>
        /// Returns the summary of substantive evaluations. The rows first go through the same
        /// valuation calculator as in GetSgnDstEvaluationsList, and TtlSgnDstEvaluationCalculator
        /// then builds the summary rows from them.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetTtlSgnDstEvaluationsList(int[] parentIds, bool expandAll)
        {
            try
            {
                var totalSubstantiveEvaluationsList = new List<TtlSgnDstEvaluationJSView>();

                using (var db = GetUnitOfWork())
                {
                    // Same calculation as in the evaluation list. The totals calculator works on
                    // the items after they have been filled in.
                    var items = db.SgnDstEvaluations.GetSgnDstEvaluations(parentIds, expandAll);
                    var calculator = new Domain.SgnDstValuation.SgnDstValuationCalculator();
                    calculator.CaclulateSgnDstValuations(items, db.QstQuestions, db.QstDocuments);
                    var totalEvaluationCalculator = new Domain.SgnDstValuation.TtlSgnDstEvaluationCalculator();
                    // The summary rows come from Calculate, not from items, so their count and
                    // order are those of the calculator's result.
                    var viewLst = totalEvaluationCalculator.Calculate(items);
                    foreach (var ttlEval in viewLst)
                    {
                        // Risk levels become text through ClassificationRepository under their
                        // enum codes. The factor values are formatted by FormatStrings.ToNumber
                        // with the two text arguments as shown.
                        TtlSgnDstEvaluationJSView ttlInfo = new TtlSgnDstEvaluationJSView
                        {
                            Id = ttlEval.Id,
                            ParentId = ttlEval.ParentId,
                            FllNo = ttlEval.FllNo,
                            Name = ttlEval.Name,
                            Group = ttlEval.Group,
                            MaxRiskPrc = ttlEval.MaxRiskPrc,
                            MaxRiskRFactor = ttlEval.MaxRiskRFactor,
                            UnitedRskLevelText = ClassificationRepository.Get(ttlEval.UnitedRskLevel, EnumCode.UnitedRisk).Description,
                            UnitedRskFactorText = FormatStrings.ToNumber(ttlEval.UnitedRskFactor, "", "-"),
                            UndetectedRskLevelText = ClassificationRepository.Get(ttlEval.UndetectedRskLevel, EnumCode.UndetectedRisk).Description,
                            UndetectedRskFactorText = FormatStrings.ToNumber(ttlEval.UndetectedRskFactor, "", "-")
                        };

                        totalSubstantiveEvaluationsList.Add(ttlInfo);
                    }
                }

                return totalSubstantiveEvaluationsList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region SubstantiveEvaluation
        /// <summary>
        /// Loads one evaluation for the edit form. The domain's EstimationGroup is sent as
        /// EstimationGroupId, and SaveSgnDstEvaluation maps it back the other way.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnDstEvaluation(int id)
        {
            try
            {
                SgnDstEvaluationItemJSView evalInfo = null;

                using (var db = GetUnitOfWork())
                {
                    // A null result from GetSgnDstEvaluation makes the mapping below throw.
                    var eval = db.SgnDstEvaluations.GetSgnDstEvaluation(id);

                    evalInfo = new SgnDstEvaluationItemJSView
                    {
                        Id = eval.Id,
                        ParentId = eval.ParentId,
                        DocumentId = eval.DocumentId,
                        No = eval.No,
                        Name = eval.Name,
                        Description = eval.Description,
                        HdrDescription = eval.HdrDescription,
                        RskLvlEstimated = eval.RskLvlEstimated,
                        AssertionId = eval.AssertionId,
                        Group = eval.Group,
                        EstimationGroupId = eval.EstimationGroup,
                        IsTotalEstimation = eval.IsTotalEstimation,
                        FllNo = eval.FllNo
                    };
                }

                return evalInfo;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves an evaluation and shifts clashing sibling numbers in one transaction. As in the
        /// other tree saves, db is opened outside the try.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveSgnDstEvaluation(SgnDstEvaluationItemJSView item)
        {
            using (var db = GetUnitOfWork())
            {
                try
                {
                    var eval = new Domain.SgnDstValuation.SgnDstEvaluationItemView
                    {
                        Id = item.Id,
                        ParentId = item.ParentId,
                        DocumentId = item.DocumentId,
                        No = item.No,
                        Name = item.Name,
                        Description = item.Description,
                        HdrDescription = item.HdrDescription,
                        RskLvlEstimated = item.RskLvlEstimated,
                        AssertionId = item.AssertionId,
                        Group = item.Group,
                        EstimationGroup = item.EstimationGroupId,
                        IsTotalEstimation = item.IsTotalEstimation,
                        FllNo = item.FllNo
                    };

                    // Siblings are looked up by ParentId, matching the ParentId scope ShiftNumbers
                    // uses to detect a clash.
                    var allItems = db.SgnDstEvaluations.GetSgnDstEvaluations(item.ParentId);
                    var stuckItems = ShiftNumbers(eval, allItems);
                    // The renumbering is computed before the transaction starts. Only the writes
                    // of the shifted rows and the edited row run inside it, so they are committed
                    // together.
                    db.StartTran();
                    foreach (var stuckItem in stuckItems)
                        db.SgnDstEvaluations.SaveSgnDstEvaluation(stuckItem);
                    db.Complete();
                    // CommitTran runs after Complete, so the transaction is still open when
                    // Complete runs.
                    db.CommitTran();

                }
                catch (Exception ex)
                {
                    _Log.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes an evaluation by id with no renumbering, so a gap stays in the sibling numbers.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteSgnDstEvaluation(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.SgnDstEvaluations.DeleteSgnDstEvaluation(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion
        #endregion

        #region Significance Level

        /// <summary>
        /// Returns the visible significance-level groups with their rates exactly as stored, as
        /// fractions. Only GetSgnLvlGroup converts them to percentages.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnLvlGroupsList(int[] parentIds, bool expandAll)
        {
            try
            {
                var sgnLvlGrpsList = new List<SgnLvlGroupJSView>();

                using (var db = GetUnitOfWork())
                {
                    var grps = db.SgnLvlGroups.GetSgnLvlGroups(parentIds, expandAll);
                    foreach (var grp in grps)
                    {
                        var sgnLvlGrp = new SgnLvlGroupJSView
                        {
                            Id = grp.Id,
                            ParentId = grp.ParentId,
                            No = grp.No,
                            Description = grp.Description,
                            Group = grp.Group,
                            FllNo = grp.FllNo,
                            MinRate = grp.MinRate,
                            MaxRate = grp.MaxRate,
                            RtIncrement = grp.RtIncrement
                        };

                        sgnLvlGrpsList.Add(sgnLvlGrp);
                    }
                }

                return sgnLvlGrpsList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Returns the visible significance-level groups with calculated amounts and rates, which
        /// are derived from the balance/profit lines and the calculation settings.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnLvlGroupsEstablishmentList(int[] parentIds, bool expandAll)
        {
            try
            {
                var sgnLvlGrpsList = new List<SgnLvlGroupEvaluationJSView>();

                using (var db = GetUnitOfWork())
                {
                    var grpsList = db.SgnLvlGroups.GetSgnLvlEstabishments(parentIds, expandAll);

                    // The settings object is passed whole to the second Calculate call below.
                    var calculationSettings = db.CalculationSettings.GetSettings();

                    // The balance/profit calculation runs first because its report lines produce
                    // the initial amounts the significance-level calculation needs.
                    var profits = db.BlnProfits.GetAll().ToList();
                    var profitsAmounts = db.BlnProfits.GetBlnProfitAmounts();
                    var blnProfitCalculator = new BlnProfitCalculator();
                    // ToDictionary throws if one BlnProfitId has two amount rows.
                    var profitResult = blnProfitCalculator.Calculate(profits, profitsAmounts.ToDictionary(s => s.BlnProfitId));

                    // Two SgnLvlGroupsCalculator instances are used with different Calculate
                    // overloads. This one turns the report lines into initial amounts, and the
                    // second combines those amounts with the groups and the settings.
                    var sgnLvlGroupsCalc = new SgnLvlGroupsCalculator();
                    var intValues = sgnLvlGroupsCalc.Calculate(profitResult.BlnProfitReportLines);
                    
                    var sgnLvlCalculator = new SgnLvlGroupsCalculator();
                    var sgnvalues = sgnLvlCalculator.Calculate(grpsList, intValues.SgnLvlGroupInitialAmounts, calculationSettings);


                    // The rows sent come from the calculator's SgnLvlGroups, not straight from
                    // grpsList, so they carry the calculated fields.
                    foreach (var grp in sgnvalues.SgnLvlGroups)
                    {
                        var sgnLvlGrp = new SgnLvlGroupEvaluationJSView
                        {
                            Id = grp.Id,
                            ParentId = grp.ParentId,
                            No = grp.No,
                            Description = grp.Description,
                            Group = grp.Group,
                            FllNo = grp.FllNo
                        };

                        // Group rows carry no rates or amounts. Only leaf rows get the calculated
                        // values.
                        if (!grp.Group)
                        {
                            // Rates are sent as stored fractions here, not multiplied by 100 as in
                            // GetSgnLvlGroup.
                            sgnLvlGrp.MinRate = grp.MinRate;
                            sgnLvlGrp.MaxRate = grp.MaxRate;
                            sgnLvlGrp.RtIncrement = grp.RtIncrement;
                            sgnLvlGrp.IntAmount = grp.IntAmount;
                            // When no rate is calculated, the fallback text is shown instead.
                            sgnLvlGrp.IntSgnLvlRateText = FormatStrings.ToPercent(grp.IntSgnLvlRate, "Neskaičiuojamas");
                            sgnLvlGrp.FnlSgnLvlRateText = FormatStrings.ToPercent(grp.FnlSgnLvlRate, "Neskaičiuojamas");
                            sgnLvlGrp.IntPrmErrRatePrc = grp.IntPrmErrRatePrc;
                            sgnLvlGrp.IntPrmMinErrRatePrc = grp.IntPrmMinErrRatePrc;
                            sgnLvlGrp.FnlPrmErrRatePrc = grp.FnlPrmErrRatePrc;
                            sgnLvlGrp.FnlPrmMinErrRatePrc = grp.FnlPrmMinErrRatePrc;

                            // Amounts and error rates are copied as calculated. Only the two
                            // significance-level rates are turned into text.
                            sgnLvlGrp.RmnAftCrrAdtTime = grp.RmnAftCrrAdtTime;
                            sgnLvlGrp.IntSgnLvlAmount = grp.IntSgnLvlAmount;
                            sgnLvlGrp.IntPrmErrRate = grp.IntPrmErrRate;
                            sgnLvlGrp.IntPrmMinErrRate = grp.IntPrmMinErrRate;
                            sgnLvlGrp.FnlSgnLvlAmount = grp.FnlSgnLvlAmount;
                            sgnLvlGrp.FnlPrmErrRate = grp.FnlPrmErrRate;
                            sgnLvlGrp.FnlPrmMinErrRate = grp.FnlPrmMinErrRate;
                        }

                        sgnLvlGrpsList.Add(sgnLvlGrp);
                    }
                }

                return sgnLvlGrpsList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Computes the initial amounts from the balance/profit lines and hands them to the
        /// repository. Nothing is returned to the client, and neither the group list nor the
        /// settings are read.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false)]
        public void PrefillSgnLvlGroupsEstablishment()
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    var profits = db.BlnProfits.GetAll().ToList();
                    var profitsAmounts = db.BlnProfits.GetBlnProfitAmounts();
                    var blnProfitCalculator = new BlnProfitCalculator();
                    // As in the establishment list, ToDictionary throws when one BlnProfitId has
                    // two amount rows.
                    var profitResult = blnProfitCalculator.Calculate(profits, profitsAmounts.ToDictionary(s => s.BlnProfitId));

                    var sgnLvlGroupsCalc = new SgnLvlGroupsCalculator();
                    // Repeats the calculation chain of the establishment list and stores its
                    // initial amounts, so later reads start from the saved values.
                    var calcValues = sgnLvlGroupsCalc.Calculate(profitResult.BlnProfitReportLines);

                    db.SgnLvlGroups.SaveSgnLvlGroupInitalAmounts(calcValues.SgnLvlGroupInitialAmounts);
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetSgnLvlGroup(int id)
        {
            // Stored rates are fractions. They are sent as percentages so the edit form and
            // SaveSgnLvlGroup agree, e.g. 0.05 → 5.
            const int percent = 100;
            try
            {
                SgnLvlGroupItemJSView sgnItem = null;

                using (var db = GetUnitOfWork())
                {
                    // A null result from GetSgnLvlGroup makes the mapping below throw.
                    var grp = db.SgnLvlGroups.GetSgnLvlGroup(id);

                    sgnItem = new SgnLvlGroupItemJSView
                    {
                        Id = grp.Id,
                        ParentId = grp.ParentId,
                        No = grp.No,
                        Description = grp.Description,
                        Group = grp.Group,
                        FllNo = grp.FllNo,
                        MinRate = grp.MinRate * percent,
                        MaxRate = grp.MaxRate * percent,
                        RtIncrement = grp.RtIncrement* percent
                    };
                }

                return sgnItem;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveSgnLvlGroup(SgnLvlGroupItemJSView item)
        {
            // The client edits the rates as percentages, and storage holds fractions. Dividing by
            // 100 here mirrors the multiplication in GetSgnLvlGroup, e.g. 5 entered → 0.05 stored.
            const int percent = 100;
            using (var db = GetUnitOfWork())
            {
                try
                {
                    // FllNo is not copied back from the edit view. Only the rates are converted.
                    var grp = new Domain.SgnLvlGroup.SgnLvlGroupItemView
                    {
                        Id = item.Id,
                        ParentId = item.ParentId,
                        No = item.No,
                        Description = item.Description,
                        Group = item.Group,
                        MinRate = item.MinRate /percent,
                        MaxRate = item.MaxRate /percent,
                        RtIncrement = item.RtIncrement /percent
                    };

                    // As elsewhere, the siblings under ParentId form the numbering scope for the
                    // shift.
                    var allItems = db.SgnLvlGroups.GetSgnLvlGroups(item.ParentId);
                    // The shifted siblings come back with their stored fractional rates, and only
                    // grp was converted from percentages above.
                    var stuckItems = ShiftNumbers(grp, allItems);

                    db.StartTran();
                    foreach (var stuckItem in stuckItems)
                        db.SgnLvlGroups.SaveSgnLvlGroup(stuckItem);
                    db.Complete();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    _Log.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes a significance-level group by id with no renumbering, so a gap stays in the
        /// sibling numbers.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteSgnLvlGroup(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.SgnLvlGroups.DeleteSgnLvlGroup(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion

        #region Profit report
        #region BlnProfit

        /// <summary>
        /// Returns the visible balance/profit lines with their type texts and the description of
        /// their significance-level group.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetBlnProfitList(int[] parentIds, bool expandAll)
        {
            try
            {
                var blnProfitList = new List<BlnProfitJSView>();

                using (var db = GetUnitOfWork())
                {
                    // All significance groups are loaded (no parent filter, everything expanded)
                    // only to build the description lookup below.
                    var sgnGrps = db.SgnLvlGroups.GetSgnLvlGroups(new int[] { }, true).ToDictionary(s => s.Id.Value);

                    // The visible lines come from the repository according to parentIds and
                    // expandAll. The group lookup above does not depend on them.
                    var profits = db.BlnProfits.GetBlnProfits(parentIds, expandAll);
                    foreach (var profit in profits)
                    {
                        // TypeId, CodeTypeId and SortTypeId each become text through
                        // ClassificationRepository under their own enum code. SgnLvlGrpDescription
                        // is the linked group's "FllNo - Description", e.g. "1.2 - Sales", or null
                        // when no group is set or it is not found.
                        BlnProfitJSView profitInfo = new BlnProfitJSView
                        {
                            Id = profit.Id,
                            ParentId = profit.ParentId,
                            No = profit.No,
                            Code = profit.Code,
                            Name = profit.Name,
                            TypeText = ClassificationRepository.Get(profit.TypeId, EnumCode.BlnPrfType).Description,
                            CodeTypeText = ClassificationRepository.Get(profit.CodeTypeId, EnumCode.BlnPrfCodeType).Description,
                            SortTypeText = ClassificationRepository.Get(profit.SortTypeId, EnumCode.BlnPrfSortType).Description,
                            Debit = profit.Debit,
                            Accumulative = profit.Accumulative,
                            AdtPrgSmrGroup = profit.AdtPrgSmrGroup,
                            SgnLvlGroupId = profit.SgnLvlGroupId,
                            FllNo = profit.FllNo,
                            Group = profit.Group,
                            SgnLvlGrpDescription = profit.SgnLvlGroupId == null || !sgnGrps.ContainsKey(profit.SgnLvlGroupId.Value) ? null : sgnGrps[profit.SgnLvlGroupId.Value].FllNo + " - " + sgnGrps[profit.SgnLvlGroupId.Value].Description

                        };

                        blnProfitList.Add(profitInfo);
                    }
                }

                return blnProfitList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds the balance/profit report for the client. It holds the visible lines with
        /// calculated amounts and document links, ordered by type and sort key, with section
        /// headers and running totals inserted between the type sections.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetBlnProfitReport(int[] parentIds, bool expandAll)
        {
            try
            {
                var blnProfitList = new List<BlnProfitReportJSView>();

                using (var db = GetUnitOfWork())
                {
                    // Receives the ids of lines that are visible under the current expand state.
                    // Only those lines are emitted below.
                    HashSet<int> toggleFilterIds = new HashSet<int>();
                    // br holds every profit line, not only the visible ones. The toggle filter,
                    // the sort map and the calculator all work on it.
                    var br = db.BlnProfits.GetAll().ToList();
                    // parentIds is turned into a List for CollectToggleFilter, so a null parentIds
                    // makes ToList throw here.
                    Domain.DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), br);

                    // Every profit line is indexed by Id. GetSort walks this map to build each
                    // line's ordering key, so it needs the full set, not just the visible lines.
                    var brAll = br.ToDictionary(s => s.Id.Value, s => s as Domain.Documents.IReqursiveSortType);

                    var blnProfitAmounts = db.BlnProfits.GetBlnProfitAmounts();
                    var blnProfitCalculator = new BlnProfitCalculator();
                    // Calculated over all lines, not just the visible ones, so group amounts still
                    // include children that are collapsed.
                    var blnResult = blnProfitCalculator.Calculate(br, blnProfitAmounts.ToDictionary(s => s.BlnProfitId));
                    // Only detail-check links that carry a document are kept. ToDictionary throws
                    // if one BlnProfitId appears twice.
                    var blnDfrDcls = db.BlnProfits.GetBlnProfitDetailCheckDocument().Where(s => s.DocumentId.HasValue).ToDictionary(s => s.BlnProfitId);
                    // The key is typed int?, so the documentId.Value lookups below convert to it
                    // implicitly. Two documents with one Id make ToDictionary throw.
                    var userDocuments = db.Documents.GetUserDocuments().ToDictionary(s => s.Id as int?);
                    // A line without an Id makes Id.Value throw here.
                    foreach (var line in blnResult.BlnProfitReportLines.Where(s => toggleFilterIds.Contains(s.Id.Value)))
                    {
                        // Amount fields go through ToViewValue with the line's TypeId cast to
                        // BlnPrfType, and a null ClnBlnBfrAdtSum becomes 0 on each line. Sort
                        // comes from GetSort, starting at this line with 0 as its third argument.
                        var reportLine = new BlnProfitReportJSView
                        {
                            Id = line.Id,
                            ParentId = line.ParentId,
                            Code = line.Code,
                            Name = line.Name,
                            Debit = line.Debit,
                            Accumulative = line.Accumulative,
                            Group = line.Group,
                            TypeId = line.TypeId,
                            RmnAftClnCrrAdtTime = Domain.DomainHelpers.ToViewValue(line.RmnAftClnCrrAdtTime, (BlnPrfType)line.TypeId),
                            RmnAftCrrAdtTime = Domain.DomainHelpers.ToViewValue(line.RmnAftCrrAdtTime, (BlnPrfType)line.TypeId),
                            CrrDfr = Domain.DomainHelpers.ToViewValue(line.CrrDfr, (BlnPrfType)line.TypeId),
                            ClnBlnBfrAdtSum = line.ClnBlnBfrAdtSum ?? 0,
                            Dfr = line.DfrView,
                            Sort = Domain.DomainHelpers.GetSort(brAll[line.Id.Value], brAll, 0)
                        };

                        // Only lines with a detail-check link that carries a document get a form
                        // name and code.
                        if (blnDfrDcls.ContainsKey(line.Id.Value))
                        {
                            var documentId = blnDfrDcls[line.Id.Value].DocumentId;
                            // The link is shown only when the linked document is among the current
                            // user's documents.
                            if (userDocuments.ContainsKey(documentId.Value))
                            {
                                reportLine.WebFrmFlName = userDocuments[documentId.Value].WebFrmFlName;
                                reportLine.WebFrmDescription = userDocuments[documentId.Value].DocCode;
                            }
                        }

                        blnProfitList.Add(reportLine);
                    }
                }

                // Section headers keyed by TypeId. Only types 0, 1 and 2 get a header.
                var grpsHeaders = new BlnProfitReportJSView { Name = "Turtas", TypeId = 0, IsHeader = true };
                var grpsHeaders2 = new BlnProfitReportJSView { Name = "Nuosavas kapitalas ir įsipareigojimai", TypeId = 1, IsHeader = true };
                var grpsHeaders3 = new BlnProfitReportJSView { Name = "Pelnas (nuostoliai)", TypeId = 2, IsHeader = true };

                // Because lines are ordered by TypeId, each type's header object is added at most
                // once.
                var headerHash = new Dictionary<int, BlnProfitReportJSView>()
                {
                    {0, grpsHeaders},
                    {1, grpsHeaders2},
                    {2, grpsHeaders3}
                };

                // Running totals exist only for types 0 and 1, so type 2 lines never get a total
                // row.
                var tatalHeadersNames = new BlnProfitReportJSView { Name = "Turtas iš viso:", TypeId = 0, IsTotal = true };
                var totalHeadersNames = new BlnProfitReportJSView { Name = "Nuosavas kapitalas ir įsipareigojimai iš viso:", TypeId = 1, IsTotal = true };
                var totalHeaderHash = new Dictionary<int, BlnProfitReportJSView>()
                {
                    {0, tatalHeadersNames},
                    {1, totalHeadersNames}
                };

                // Lines are grouped by type and then by the hierarchical sort key. The header and
                // total insertion below relies on all lines of one type being adjacent.
                var ordered = blnProfitList.OrderBy(s => s.TypeId).ThenBy(s => s.Sort).ToList();
                // First() throws when no line is visible, so the report needs at least one line.
                var equity = ordered.First().TypeId;

                // items is the output, with headers, lines and totals interleaved in display
                // order.
                var items = new List<BlnProfitReportJSView>();
                if (headerHash.ContainsKey(equity))
                {
                    items.Add(headerHash[equity]);
                }

                // Example: lines of types 0, 0, 1 and 2 give header 0, both type-0 lines, total 0,
                // header 1, the type-1 line, total 1, header 2 and the type-2 line, with no total
                // after type 2.
                foreach (var pl_item in ordered)
                {
                    // Only root lines (ParentId null) are added into the total. Children are
                    // already contained in their root's amounts, so adding them would count them
                    // twice.
                    if (pl_item.ParentId == null && totalHeaderHash.ContainsKey(pl_item.TypeId))
                    {
                        // The total object lives in totalHeaderHash, so these sums build up on the
                        // same instance that is added to items when its type ends.
                        var total = totalHeaderHash[pl_item.TypeId];

                        // The totals start as null. They are seeded with 0 so the first addition
                        // does not give null, and a null value on a line is added as 0.
                        total.RmnAftClnCrrAdtTime = total.RmnAftClnCrrAdtTime ?? 0;
                        total.RmnAftCrrAdtTime = total.RmnAftCrrAdtTime ?? 0;
                        total.CrrDfr = total.CrrDfr ?? 0;
                        total.ClnBlnBfrAdtSum = total.ClnBlnBfrAdtSum ?? 0;
                        total.Dfr = total.Dfr ?? 0;

                        total.RmnAftClnCrrAdtTime = total.RmnAftClnCrrAdtTime + (pl_item.RmnAftClnCrrAdtTime ?? 0);
                        total.RmnAftCrrAdtTime = total.RmnAftCrrAdtTime + (pl_item.RmnAftCrrAdtTime ?? 0);
                        total.CrrDfr = total.CrrDfr + (pl_item.CrrDfr ?? 0);
                        total.ClnBlnBfrAdtSum = total.ClnBlnBfrAdtSum + (pl_item.ClnBlnBfrAdtSum ?? 0);
                        total.Dfr = total.Dfr + (pl_item.Dfr ?? 0);
                    }

                    // On a change of type, the finished total of the previous type is emitted,
                    // then the header of the new one. The total is emitted only at such a change,
                    // so the type group that ends the list gets no total row.
                    if (equity != pl_item.TypeId)
                    {
                        // A type without an entry here, such as 2, adds no total when it ends.
                        if (totalHeaderHash.ContainsKey(equity))
                        {
                            items.Add(totalHeaderHash[equity]);
                        }

                        if (headerHash.ContainsKey(pl_item.TypeId))
                        {
                            items.Add(headerHash[pl_item.TypeId]);
                        }

                        equity = pl_item.TypeId;
                    }

                    // The line itself always follows any header inserted for its type.
                    items.Add(pl_item);
                }

                // The list goes back through the ScriptMethod formatter, headers and totals
                // included, marked by IsHeader and IsTotal.
                return items;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one profit line for the edit form with the raw type ids, not the texts shown in
        /// the list.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public object GetBlnProfit(int id)
        {
            try
            {
                BlnProfitItemJSView profit;

                using (var db = GetUnitOfWork())
                {
                    var profitItem = db.BlnProfits.GetBlnProfit(id);

                    profit = new BlnProfitItemJSView
                    {
                        Id = profitItem.Id,
                        ParentId = profitItem.ParentId,
                        No = profitItem.No,
                        Code = profitItem.Code,
                        Name = profitItem.Name,
                        TypeId = profitItem.TypeId,
                        CodeTypeId = profitItem.CodeTypeId,
                        SortTypeId = profitItem.SortTypeId,
                        Debit = profitItem.Debit,
                        Accumulative = profitItem.Accumulative,
                        AdtPrgSmrGroup = profitItem.AdtPrgSmrGroup,
                        SgnLvlGroupId = profitItem.SgnLvlGroupId
                    };
                }

                return profit;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves a profit line and shifts clashing numbers among lines of its type under its
        /// parent, all in one transaction.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void SaveBlnProfit(BlnProfitItemJSView item)
        {
            using (var db = GetUnitOfWork())
            {
                try
                {
                    var profit = new Domain.BlnProfit.BlnProfitItemView
                    {
                        Id = item.Id,
                        ParentId = item.ParentId,
                        No = item.No,
                        Code = item.Code,
                        Name = item.Name,
                        TypeId = item.TypeId,
                        CodeTypeId = item.CodeTypeId,
                        SortTypeId = item.SortTypeId,
                        Debit = item.Debit,
                        Accumulative = item.Accumulative,
                        AdtPrgSmrGroup = item.AdtPrgSmrGroup,
                        SgnLvlGroupId = item.SgnLvlGroupId
                    };

                    // Profit lines are also scoped by TypeId, so a clash is only detected among
                    // lines of the same type under the same parent.
                    var allstrList = db.BlnProfits.GetBlnProfits(item.ParentId, item.TypeId);
                    // The returned order is the bumped siblings from the highest number down, then
                    // the edited line last.
                    var stuckItems = ShiftNumbers(profit, allstrList);
                    db.StartTran();
                    foreach (var stuckItem in stuckItems)
                        db.BlnProfits.SaveBlnProfit(stuckItem);
                    db.Complete();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    _Log.Error(ex);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Deletes a profit line by id with no renumbering, so a gap stays in the sibling numbers.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void DeleteBlnProfit(int id)
        {
            try
            {
                using (var db = GetUnitOfWork())
                {
                    db.BlnProfits.DeleteBlnProfit(id);
                    db.Complete();
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The body is empty on purpose. Any call to an EnableSession method counts as session
        /// activity, so the client calls this to keep its session from timing out.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = false, ResponseFormat = ResponseFormat.Json)]
        public void KeepSessionAlive()
        {
        }
    }
}

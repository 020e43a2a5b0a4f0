/*
 * Wraps a workflows SOAP service for creating, listing, updating, deleting and approving workflows
 * and share approvals. Each public method packs its arguments into an options object and passes
 * it, with a method-name constant, a result handler and an expected result type, to the inherited
 * CallSoapServiceForSpecificResult. Depending on the method, a nonzero ErrorCode goes to
 * ThrowDorviVioError before the payload is cast and returned, or the YesNoSoapResult is handed
 * back unchecked. Tokens, auth data, login status and login are forwarded to a storage handler and
 * a share handler, which must be assigned through the write-only properties before those paths
 * run.
 */
using System;
using System.Collections.Generic;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsWorkflows;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Services;
using WorkflowApproverInfo = DorviVio.Windows.Common.EsShare2.WorkflowApproverInfo;

namespace DorviVio.Windows.Common.Soap
    {
    public class WorkflowsSoapHandler : DorviVioSoapHandler
        {

        #region Const

        /// <summary>
        /// The constants are the SOAP operation names sent to the service; they are also passed to
        /// ThrowDorviVioError so an error names the call that failed.
        /// </summary>
        private const string METHOD_CREATE_WORKFLOW = @"CreateWorkflow";
        private const string METHOD_UPDATE_WORKFLOWS = @"UpdateWorkflows";
        private const string METHOD_GET_WORKFLOW_LIST = @"GetWorkflowList";
        private const string METHOD_GET_APPROVER_LIST = @"GetApproverList";
        private const string METHOD_GET_WORKFLOW_BY_ID = @"GetWorkflowById";
        private const string METHOD_GET_DOCUMENTS_SHARE_WORKFLOW = @"GetDocumentsShareWorkflow";
        private const string METHOD_GET_SHARE_APPROVAL_ITEMS = @"GetShareApprovalItems";
        private const string METHOD_RESENT_APPROVAL_REQUEST = @"ResendApprovalRequest";
        private const string METHOD_APPROVE_REJECT_WORKFLOW_ITEM = @"ApproveRejectWorkflowItem";

        #endregion

        #region override

        public override void Init(string soapUrlBase)
            {
            base.Init(soapUrlBase);
            
            // Runs after base.Init, so the inherited per-prefix client map ends up empty and this
            // handler is left with only the one client info below, for Workflows.asmx and the
            // generated Workflows proxy type.
            fSoapClientsByPrefix.Clear();
            fSoapClient = new SoapClientInfo
                              {
                                  Path = @"Workflows.asmx",
                                  SoapClientType = typeof(EsWorkflows.Workflows),
                              };
            }

        public override SoapClientAuthData GetAuthData(object extraValue)
            {
            // The null-conditional returns null while no storage handler is assigned, unlike the
            // other overrides below, which dereference their handler directly.
            return fStorageSoapHandler?.GetAuthData(extraValue);
            }

        protected override string GetToken(object extraValue)
            {
            // extraValue is cast to string, so a non-string value throws InvalidCastException;
            // null passes the cast unchanged.
            return fStorageSoapHandler.GetTokenForStorage((string)extraValue);
            }

        protected override bool GetLoginStatus(object extraValue)
            {
            // Needs ShareSoapHandler to have been set; with no handler assigned this throws
            // NullReferenceException.
            return fShareSoapHandler.GetLoginStatusWrap(extraValue);
            }

        protected override bool DoLoginInternal(System.Net.NetworkCredential credentials, object extraValue)
            {
            return fShareSoapHandler.DoLoginInternalWrap(credentials, extraValue);
            }
        #endregion

        #region Interface WorkflowsSoapHandler
        public WorkflowApproverInfo[] GetApproverList(string storageName, string[] itemPaths, string path = null)
            {
            GetApproverListOptions args = new GetApproverListOptions
            {
                Items = itemPaths,
                Path = path,
            };

            // storageName is passed in the same argument slot that the storage-scoped calls use,
            // while the id-based calls below pass null there.
            var res = CallSoapServiceForSpecificResult(METHOD_GET_APPROVER_LIST, new object[] { args },
                storageName, null, new GetWorkflowsResultHandler(), typeof(SoapResult));

            // The ErrorCode is checked before the payload is read, so a failed call is reported
            // with the operation name rather than surfacing as a bad cast.
            if (res.ErrorCode != 0)
                {
                ThrowDorviVioError(METHOD_GET_APPROVER_LIST, res);
                }

            // The payload is unwrapped one level: the handler's result object carries the approver
            // array in its own Result property.
            return (res.Result as GetApproverListResult).Result;
            }

        public SoapResult CreateWorkflow(string storageName, string[] filesPath, int[] approvers, 
            WorkflowCompletionType completionType, WorkflowType workflowType, string path = null)
            {
            SoapResult createWorkflow = null;
            CreateWorkflowOptions args = new CreateWorkflowOptions
            {
                Items = filesPath,
                Path = path,
                Approvers = approvers,
                CompletionType = completionType,
                Type = workflowType,
            };
            // Unlike GetApproverList, the whole SoapResult is returned to the caller instead of
            // its unwrapped payload.
            createWorkflow = CallSoapServiceForSpecificResult(METHOD_CREATE_WORKFLOW, new object[] { args },
                storageName, null, new GetWorkflowsResultHandler(), typeof(SoapResult));

            if (createWorkflow.ErrorCode != 0)
                {
                ThrowDorviVioError(METHOD_CREATE_WORKFLOW, createWorkflow);
                }

            return createWorkflow;
            }

        public GetWorkflowByIdResult GetWorkflowById(int workflowId)
            {
            GetWorkflowByIdOptions args = new GetWorkflowByIdOptions
            {
                WorkflowId = workflowId
            };
            var res = CallSoapServiceForSpecificResult(METHOD_GET_WORKFLOW_BY_ID, new object[] { args },
                null, null, new GetWorkflowsResultHandler(), typeof(SoapResult));

            if (res.ErrorCode != 0)
                {
                ThrowDorviVioError(METHOD_GET_WORKFLOW_BY_ID, res);
                }

            // The as cast yields null if the handler produced some other result type.
            return res.Result as GetWorkflowByIdResult;
            }

        /// <summary>
        /// Updates existing workflows by their id
        /// </summary>
        /// <param name="updateWorkflowItems">Workflows to be updated.</param>
        /// <param name="deleteWorkflowIds">Array of ids of the workflows to be deleted.</param>
        public YesNoSoapResult UpdateWorkflows(WorkflowUpdateInfo[] updateWorkflowItems, int[] deleteWorkflowIds = null)
            {
            UpdateWorkflowsOptions args = new UpdateWorkflowsOptions
            {
                Update = updateWorkflowItems,
                Delete = deleteWorkflowIds,
            };

            // No ErrorCode check here: the caller gets the YesNoSoapResult, or null if the handler
            // returned another type, and must inspect it.
            return CallSoapServiceForSpecificResult(METHOD_UPDATE_WORKFLOWS, new object[] { args }, 
                null, null, new YesNoResultHandler(), typeof(YesNoSoapResult)) as YesNoSoapResult;
            }

        public YesNoSoapResult DeleteWorkflows(int[] deleteWorkflowIds)
            {
            // Delete-only update: Update is sent as null, so only the ids in deleteWorkflowIds are
            // acted on.
            return UpdateWorkflows(null, deleteWorkflowIds);
            }

        public YesNoSoapResult ResendApprovalRequest(int[] shareIds)
            {
            ResendApprovalRequestOptions args = new ResendApprovalRequestOptions
            {
                ShareIds = shareIds
            };

            // The constant's name differs in spelling, but the operation string it sends is
            // ResendApprovalRequest.
            return CallSoapServiceForSpecificResult(METHOD_RESENT_APPROVAL_REQUEST, new object[] { args }, 
                null, null, new YesNoResultHandler(), typeof(YesNoSoapResult)) as YesNoSoapResult;
            }

        public YesNoSoapResult ApproveRejectWorkflowItem(int workflowId, UpdateWorkflowItemAction action, string comments)
            {
            // The workflowId parameter is sent as WorkflowItemId, so it identifies the single item
            // to approve or reject.
            ApproveRejectWorkflowItemOptions args = new ApproveRejectWorkflowItemOptions
            {
                Action = action,
                WorkflowItemId = workflowId,
                Comments = comments
            };

            return CallSoapServiceForSpecificResult(METHOD_APPROVE_REJECT_WORKFLOW_ITEM, new object[] { args }, 
                null, null, new YesNoResultHandler(), typeof(YesNoSoapResult)) as YesNoSoapResult;
            }

        public List<WorkflowItemInfo> GetWorkflowItems()
            {
            // The request carries no options of its own; the list is whatever the service returns
            // for the current session.
            ESOptions args = new ESOptions
                {
                };
            var res = CallSoapServiceForSpecificResult(METHOD_GET_WORKFLOW_LIST, new object[] { args },
                null, null, new GetWorkflowsResultHandler(), typeof(SoapResult));

            if (res.ErrorCode != 0)
                {
                ThrowDorviVioError(METHOD_GET_WORKFLOW_LIST, res);
                }

            var result = res.Result as GetWorkflowListResult;

            // The returned array is copied into a new list that the caller owns; a null array
            // would make the List constructor throw ArgumentNullException.
            return new List<WorkflowItemInfo>(result.Result);
            }

            public GetDocumentsShareWorkflowResult GetDocumentsShareWorkflow(string storageName, string[] filesPath,
           WorkflowType workflowType, string path = null)
            {
            GetDocumentsShareWorkflowOptions args = new GetDocumentsShareWorkflowOptions
            {
                Items = filesPath,
                Path = path,
                Type = workflowType
            };
            SoapResult createWorkflow = null;
            // A SoapHandlerException is caught instead of propagating, and the Result it carries
            // is used, so a failed call can still yield a partial payload.
            try
                {
                createWorkflow= CallSoapServiceForSpecificResult(METHOD_GET_DOCUMENTS_SHARE_WORKFLOW, new object[] { args },
                storageName, null, new GetWorkflowsResultHandler(), typeof(SoapResult));
                }
            catch (Exceptions.SoapHandlerException ex)
                {
                createWorkflow = ex.Result;
                }

            // Returns null when there was no result at all or when it is not a
            // GetDocumentsShareWorkflowResult.
            var res = createWorkflow?.Result as GetDocumentsShareWorkflowResult;

            return res;
            }

        public List<ShareApprovalItem> GetShareApprovalItems()
            {
            CommonStorageOptions args = new CommonStorageOptions
            {
            };

            // Same error-check, cast and copy-to-list pattern as GetWorkflowItems, with an empty
            // CommonStorageOptions request.
            var res = CallSoapServiceForSpecificResult(METHOD_GET_SHARE_APPROVAL_ITEMS, new object[] { args },
                null, null, new GetWorkflowsResultHandler(), typeof(SoapResult));

            if (res.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_SHARE_APPROVAL_ITEMS, res);
            }

            var result = res.Result as GetShareApprovalItemsResult;

            return new List<ShareApprovalItem>(result.Result);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The setter only stores the reference; GetAuthData and GetToken depend on it being
        /// assigned before use.
        /// </summary>
        public StorageSoapHandler StorageSoapHandler
            {
            set { fStorageSoapHandler = value; }
            }

        /// <summary>
        /// Stored for the login-status and login overrides.
        /// </summary>
        public ShareSoapHandler ShareSoapHandler
            {
            set { fShareSoapHandler = value; }
            }
        #endregion

        public static WorkflowsSoapHandler Instance { get; private set; }

        public WorkflowsSoapHandler(NetworkStatusService networkStatusService)
            : base(networkStatusService)
            {
            // Only the first constructed handler becomes Instance; later instances are created
            // normally but never replace it.
            if (Instance == null)
                {
                Instance = this;
                }
            }

        #region Fields

        StorageSoapHandler fStorageSoapHandler;
        ShareSoapHandler fShareSoapHandler;
        #endregion
        }

    }

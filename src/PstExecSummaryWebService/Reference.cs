namespace PstExecSummaryWebService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PstExecSummarySoap", Namespace="http://www.bradetec.com/pstexecsummary")]
    public partial class PstExecSummary : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetExecSummaryOperationCompleted;
        
        /// <remarks/>
        public PstExecSummary() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["PstExecSummaryWebService.pstexecsummary"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://localhost/pstexecsummary/pstexecsummary.asmx";
            }
        }
        
        /// <remarks/>
        public event GetExecSummaryCompletedEventHandler GetExecSummaryCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.bradetec.com/pstexecsummary/GetExecSummary", RequestNamespace="http://www.bradetec.com/pstexecsummary", ResponseNamespace="http://www.bradetec.com/pstexecsummary", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExecSummary(string customerId, int connCount, double connSize, double connDisk, int connMsgs, int discCount, double discSize, double discDisk, int discMsgs) {
            object[] results = this.Invoke("GetExecSummary", new object[] {
                        customerId,
                        connCount,
                        connSize,
                        connDisk,
                        connMsgs,
                        discCount,
                        discSize,
                        discDisk,
                        discMsgs});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetExecSummary(string customerId, int connCount, double connSize, double connDisk, int connMsgs, int discCount, double discSize, double discDisk, int discMsgs, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetExecSummary", new object[] {
                        customerId,
                        connCount,
                        connSize,
                        connDisk,
                        connMsgs,
                        discCount,
                        discSize,
                        discDisk,
                        discMsgs}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetExecSummary(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetExecSummaryAsync(string customerId, int connCount, double connSize, double connDisk, int connMsgs, int discCount, double discSize, double discDisk, int discMsgs) {
            this.GetExecSummaryAsync(customerId, connCount, connSize, connDisk, connMsgs, discCount, discSize, discDisk, discMsgs, null);
        }
        
        /// <remarks/>
        public void GetExecSummaryAsync(string customerId, int connCount, double connSize, double connDisk, int connMsgs, int discCount, double discSize, double discDisk, int discMsgs, object userState) {
            if ((this.GetExecSummaryOperationCompleted == null)) {
                this.GetExecSummaryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExecSummaryOperationCompleted);
            }
            this.InvokeAsync("GetExecSummary", new object[] {
                        customerId,
                        connCount,
                        connSize,
                        connDisk,
                        connMsgs,
                        discCount,
                        discSize,
                        discDisk,
                        discMsgs}, this.GetExecSummaryOperationCompleted, userState);
        }
        
        private void OnGetExecSummaryOperationCompleted(object arg) {
            if ((this.GetExecSummaryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExecSummaryCompleted(this, new GetExecSummaryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetExecSummaryCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetExecSummaryCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    public delegate void GetExecSummaryCompletedEventHandler(object sender, GetExecSummaryCompletedEventArgs e);
}

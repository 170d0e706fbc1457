namespace PstExecSummaryWebService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    public delegate void GetExecSummaryCompletedEventHandler(object sender, GetExecSummaryCompletedEventArgs e);
}

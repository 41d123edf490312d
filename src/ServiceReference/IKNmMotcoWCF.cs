namespace KNmMotcoBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmMotcoWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmMotcoWCF {
        
        // Metodos Midas
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmMotcoWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_ApplyUpdates(string ProviderName, System.Object Delta, int MaxErrors, out int ErrorCount, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmMotcoWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref System.Object[] Params, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmMotcoWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_DataRequest(string ProviderName, System.Object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmMotcoWCF/AS_GetProviderNamesResponse")]
        System.Object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_GetParams", ReplyAction="http://kactus/IKNmMotcoWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_GetParams(string ProviderName, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmMotcoWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        System.Object AS_RowRequest(string ProviderName, System.Object Row, int RequestType, ref System.Object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AS_Execute", ReplyAction="http://kactus/IKNmMotcoWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref System.Object Params, ref System.Object OwnerData);
        
        // Metodos Propios

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/ProgramLogin", ReplyAction="http://kactus/IKNmMotcoWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/Generic", ReplyAction="http://kactus/IKNmMotcoWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmMotcoWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmMotcoWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmMotcoWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/GenerarRMT", ReplyAction="http://kactus/IKNmMotcoWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmMotcoWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmMotcoWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmMotcoWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}

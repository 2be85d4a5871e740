<%@ WebService Language="C#" Class="LearningCenter.Server.CommonService, Server" %>

<%@ Application Codebehind="Global.asax.cs" Inherits="Vech_API.WebApiApplication" Language="C#" %>

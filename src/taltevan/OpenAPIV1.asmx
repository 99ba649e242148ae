<%@ WebService Language="C#" Class="taltevan.OpenAPIV1" %>

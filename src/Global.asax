<%@ Application Language="C#" Inherits="Web.Framework.Common.Infrastructure.Configuration.GlobalConfig" %>

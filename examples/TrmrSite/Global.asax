<%@ Application Language="C#" %>
<script runat="server">
    // Starts log4net from the file named by the app setting log4netConfigurationFile.
    void Application_Start(object sender, EventArgs e)
    {
        Cobalt.Infrastructure.Logging.LoggingInitializer.configure();
    }
</script>

using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A binding made in the designer is published by the activity it is bound to (which may point it elsewhere),
    // onto the runtime activity that holds it: the workflow compiler's publisher over two web requests, the second
    // sending the cookies the first received.
    public class BindingPublishTests
    {
        [Fact]
        public void BindingLandsOnTheActivityThatHoldsIt()
        {
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Cookies" };
            HttpWebRequestActivityProxy login = new HttpWebRequestActivityProxy { DisplayName = "Login" };
            HttpWebRequestActivityProxy fetch = new HttpWebRequestActivityProxy { DisplayName = "Fetch" };
            designed.AddChild(login);
            designed.AddChild(fetch);
            fetch.SetBinding(HttpWebRequestActivityProxy.InputCookiesPropertyName, new ActivityBindingProxy(login, HttpWebRequestActivityProxy.OutputCookiesPropertyName));

            CompositeActivity workflow = (CompositeActivity)new ProxyPublisher().Publish(designed);

            ActivityBind bind = workflow.Activities[1].GetBinding(CookieJar.InputCookiesProperty);
            Assert.Equal("Login", bind.Name);
            Assert.Equal(HttpWebRequestActivityProxy.OutputCookiesPropertyName, bind.Path);
            Assert.False(workflow.Activities[0].IsBindingSet(CookieJar.InputCookiesProperty));
        }
    }
}

/*
 * A method-level WCF operation behavior that, when the service's dispatcher is built, replaces the
 * operation's invoker with a wrapper. The wrapper turns every exception escaping the operation
 * into a FaultException that the client can receive. Only ApplyDispatchBehavior does any work; the
 * other IOperationBehavior hooks are empty, so the attribute changes nothing on the client side.
 * The wrapper passes input allocation and synchronous invocation through to the original invoker,
 * and it refuses the asynchronous Begin/End pair.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CallBiz.utilities
{
    /// <summary>
    /// An exception thrown by the operation reaches the WCF caller as a FaultException whose
    /// message is that exception's message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SerializedExceptionExtensionAttribute : Attribute, IOperationBehavior
    {
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Wraps the invoker rather than replacing it. The original invoker still calls the
            // method, and this runs once per operation when the dispatcher is set up.
            dispatchOperation.Invoker = new FaultInvoker(dispatchOperation.Invoker);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        private class FaultInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker inner;

            public FaultInvoker(IOperationInvoker inner)
            {
                this.inner = inner;
            }

            public bool IsSynchronous
            {
                // Always true, so the dispatcher calls Invoke and never InvokeBegin or InvokeEnd,
                // both of which throw NotSupportedException.
                get { return true; }
            }

            public object[] AllocateInputs()
            {
                return inner.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                try
                {
                    return inner.Invoke(instance, inputs, out outputs);
                }
                catch (Exception ex)
                {
                    // Mono's invoker wraps the operation's exception in a TargetInvocationException.
                    Exception error = ex;
                    // Peels off any chain of TargetInvocationException wrappers. It stops at a
                    // wrapper that has no inner exception, so error is never null.
                    while (error is TargetInvocationException && error.InnerException != null)
                    {
                        error = error.InnerException;
                    }
                    // An existing FaultException, including a typed FaultException<T>, is rethrown
                    // as is and keeps its detail. Anything else becomes an untyped fault carrying
                    // only its Message, so the exception type is lost. Because 'throw error'
                    // starts a new throw, the stack trace restarts here.
                    throw error as FaultException ?? new FaultException(error.Message);
                }
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }
        }
    }
}

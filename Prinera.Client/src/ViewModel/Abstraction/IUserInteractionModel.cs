/*
 * Declares one event carrying UserInteractionEventArg; IMainViewModel inherits it.
 */
using System;
using Prinera.Client.ViewModel.Abstraction;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IUserInteractionModel
    {
        event EventHandler<UserInteractionEventArg>  UserInterationEvent;
    }
}

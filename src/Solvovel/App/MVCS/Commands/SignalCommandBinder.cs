/*
 * Connects signals to commands. Bind makes the signal a singleton in the context container,
 * subscribes ReactTo to it and registers the command type in the subcontainer, with the signal
 * instance as its id. On dispatch, ReactTo binds each signal argument by its declared type for
 * injection into the bound command types, resolves new command instances for that signal and runs
 * Execute on each. The argument bindings are removed afterwards, even when a command throws, so
 * the next dispatch can bind new values.
 */
using System;
using System.Collections.Generic;
using Solvovel.App.MVCS.Installer;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;
using Zenject;

namespace Solvovel.App.MVCS.Commands
{
	public class SignalCommandBinder : ICommandBinder
	{
        /// <summary>
        /// The outer context container, where signals live. The binder's own subcontainer, injected
        /// below, holds the command and argument bindings.
        /// </summary>
        [Inject(Id = MVCSInstallerKeys.ContextContainer)]
        private DiContainer _container;
        [Inject]
        private DiContainer _subContainer;

        /// <summary>
        /// Keyed by signal instance, not by type. Each Bind call appends one command type, so one
        /// signal can drive several commands.
        /// </summary>
        private readonly Dictionary<object, List<Type>> _bindings =
            new Dictionary<object, List<Type>>();

		public SignalCommandBinder()
		{
		}

        public void Bind<TSignalType, TCommandType>()
             where TSignalType : BaseSignal
             where TCommandType : ICommand
        {
            if (!_container.HasBinding<TSignalType>())
            {
                _container.Bind<TSignalType>().AsSingle();
            }

            var signal = _container.Resolve<TSignalType>();
            signal.AddListener(ReactTo);

            List<Type> newTypeArray;
            if (!_bindings.TryGetValue(signal, out newTypeArray))
            {
                newTypeArray = new List<Type>();
                _bindings.Add(signal, newTypeArray);
            }

            var commandType = typeof (TCommandType);
            newTypeArray.Add(commandType);

            // Transient, so each dispatch resolves new command objects. The signal id lets
            // ResolveIdAll find only this signal's commands.
            _subContainer.Bind<ICommand>().WithId(signal).To<TCommandType>().AsTransient();
        }

        private void ReactTo(IBaseSignal signal, object[] args)
        {
            var signalTypes = _bindings[signal];
            var argTypes = signal.GetTypes();
            foreach (var signalType in signalTypes)
            {
                // The loop variable holds command types from the map, and each one gets its own
                // WhenInjectedInto bindings.
                PrepareCommandInjections(signalType, args, argTypes);
            }

            var commands = _subContainer.ResolveIdAll<ICommand>(signal);
            try
            {
                commands.ForEach(x => x.Execute());
            }
            finally
            {
                // Unbinding by argument type clears the bindings made for every command in this
                // dispatch.
                foreach (var type in argTypes)
                {
                    _subContainer.Unbind(type);
                }
            }
        }

        protected void PrepareCommandInjections(Type cmd, object data, List<Type> signalTypes)
        {
            if (data != null)
            {
                // data is the signal's argument array. buffer is a copy of it, so each value can
                // be claimed only once.
                var sourceTypes = (object[]) data;
                var bindCandidates = new HashSet<Type>();
                var buffer = new List<object>(sourceTypes);

                foreach (var signalType in signalTypes)
                {
                    if (!bindCandidates.Contains(signalType))
                    {
                        var commandInjectionBindingExists = false;
                        foreach (var sourceType in buffer)
                        {
                            if (sourceType != null)
                            {
                                // The first unused value assignable to the declared type wins. For
                                // declared types [string, int] and args ["a", 5], string takes
                                // "a", which leaves [5] for int.
                                if (signalType.IsAssignableFrom(sourceType.GetType()))
                                {
                                    _subContainer.Bind(signalType).FromInstance(sourceType).WhenInjectedInto(cmd).NonLazy();
                                    bindCandidates.Add(signalType);
                                    buffer.Remove(sourceType);
                                    commandInjectionBindingExists = true;
                                    break;
                                }
                            }
                            else
                            {
                                // A null value met during the scan throws at once, even if a later
                                // value would match.
                                throw new SignalException(
                                    "SignalCommandBinder attempted to bind a null value from a signal to Command: " +
                                    cmd + " to type: " + signalType,
                                    SignalExceptionType.COMMAND_NULL_INJECTION);
                            }
                        }
                        if (!commandInjectionBindingExists)
                        {
                            throw new SignalException(
                                "Could not find an unused injectable value to inject in to Command: " + cmd +
                                " for Type: " + signalType,
                                SignalExceptionType.COMMAND_VALUE_NOT_FOUND);
                        }
                    }
                    else
                    {
                        // A declared type that repeats in the signal's type list always throws, so
                        // a signal with two arguments of one type cannot drive commands.
                        throw new SignalException(
                            "SignalCommandBinder: You have attempted to map more than one value of type: " + signalType +
                            " in Command: " + cmd +
                            ". Only the first value of a type will be injected. You may want to place your values in a VO, instead.",
                            SignalExceptionType.COMMAND_VALUE_CONFLICT);
                    }
                }
            }
        }
	}
}

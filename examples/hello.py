greeting = 'Hello'

def greet(name):
    return greeting + ', ' + name + '!'
